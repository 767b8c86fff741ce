using UnityEngine;

/// <summary>
/// Scene sides, Left (0) and Right (1), with Max at 2.
/// </summary>
public enum NarrativeSceneDirection
{
    Left = 0,
    Right,

    Max,
}
