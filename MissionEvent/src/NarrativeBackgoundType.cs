using UnityEngine;

/// <summary>
/// Five narrative backgrounds valued 0 to 4, with Max at 5.
/// </summary>
public enum NarrativeBackgoundType
{
    Hallway = 0,
    Surgery,
    Ward,
    SurgeryDark,
    Hospice,

    Max

}
