using UnityEngine;

/// <summary>
/// Group kinds Main to Event (0 to 3), with Undefined last at 4.
/// </summary>
public enum GroupType
{
    Main = 0,
    Secondary,
    Daily,
    Event,
    Undefined
}
