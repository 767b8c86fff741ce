using UnityEngine;

/// <summary>
/// Three mission graphic styles with no explicit values: Normal 0, Operation 1, Important 2.
/// </summary>
public enum MissionGraphic
{
    Normal,
    Operation,
    Important

}
