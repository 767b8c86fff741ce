/// <summary>
/// Dormant is 0, so a passive mission that has not been set up reads as dormant.
/// </summary>
public enum PassiveMissionStates
{
    Dormant = 0,
    InList,
    Processing,
    CompletedWaitPrize,
    Killed
}
