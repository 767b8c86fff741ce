using UnityEngine;

/// <summary>
/// Mission states from Dormant (0) to FailedGrind (6), numbered implicitly.
/// </summary>
public enum MissionStates
{
    Dormant = 0,
    InList ,
    ActiveHidden ,
    CompletedWaitPrize,
    Completed,
    Killed,
    FailedGrind
}
