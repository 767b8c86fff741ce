using UnityEngine;

public enum ObjectiveAmountType
{
    /// <summary>
    /// Objective amount scope, with Local at 0 and Global at 1.
    /// </summary>
    Local = 0,
    Global,
}
