using UnityEngine;

/// <summary>
/// Menu choices: None (0), then Narrative, Missions and Surgeries (1 to 3).
/// </summary>
public enum MenuBeforeOperationEnum
{
    None = 0,
    Narrative,
    Missions,
    Surgeries,
}
