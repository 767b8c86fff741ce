using UnityEngine;

/// <summary>
/// Forced-close conditions, with NONE at 0 and StartConstruct at 1.
/// </summary>
public enum ForceCloseCondition
{
    NONE = 0,
    StartConstruct

}
