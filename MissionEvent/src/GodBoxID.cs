using UnityEngine;

/// <summary>
/// Interface targets from None (0) to DepartmentContentUnlocker (25), all numbered implicitly, so
/// inserting a member shifts the value of every member after it.
/// </summary>
public enum GodBoxID
{
    None = 0,
    AcceptNameChangeButton,
    StoreDepartmentButton,
    DepartmentSelectionButton,
    PreEditModeButton,
    RushDepartmentButton,
    StaffRemovalButton,
    StaffAddButton,
    PassiveStaffButton,
    RushPassiveMissionButton,
    SnippetMissionButton,
    StaffTrainingButton,
    StaffInfoButton,
    MissionStructureButton,
    QteButton,
    QteSlider,
    QtePaddle,
    /// <summary>
    /// The research targets take values 17 to 21.
    /// </summary>
    ResearchTopics,
    ResearchTree,
    ResearchNode,
    ResearchRunning,
    ResearchClaim,
    HospitalExpansion,
    EventFirstMissionStart,
    EventFirstMissionComplete,
    DepartmentContentUnlocker
}
