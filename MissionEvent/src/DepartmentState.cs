using UnityEngine;

/// <summary>
/// States a department can be in, OnConstruction (0) to WaitingApproval (6), with Max at 7.
/// </summary>
public enum DepartmentState
{
    OnConstruction = 0,
    EfficiencyIdle,
    Working,
    FinishedWork,
    Blocked,
    Upgrading,
    WaitingApproval,
    Max
}
