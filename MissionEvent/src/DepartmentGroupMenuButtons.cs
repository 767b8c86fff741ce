using UnityEngine;

/// <summary>
/// Six department menu buttons, INFO (0) to DISCHARGE (5), with MAX at 6.
/// </summary>
public enum DepartmentGroupMenuButtons
{
    INFO = 0,
    CANCEL,
    FINISH,
    UPGRADE,
    BEDS,
    DISCHARGE,
    MAX
}
