/// <summary>
/// The backend environments; the lower-case name is part of the asset and video URLs.
/// </summary>
public enum ServerEnvironments
{
    DEV,
    STAGING,
    PROD1,
    PROD2,
}
