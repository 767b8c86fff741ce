/// <summary>
/// Saved state of one passive mission by id.
/// </summary>
public class ProfilePassiveMissionData
{
    public PassiveMissionStates passiveMissionState;
}
