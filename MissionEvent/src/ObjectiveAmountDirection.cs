using UnityEngine;

public enum ObjectiveAmountDirection
{
    /// <summary>
    /// Objective amount direction, with Up at 0 and Down at 1.
    /// </summary>
    Up = 0,
    Down
}
