/// <summary>
/// What a mission counts. Objectiveid names the subject (a DepartmentType, StaffCategory,
/// OperationTypes or research topic id) for the families that need one; the value counted is read
/// by MissionManager.getDataValue. Stored by name in the profile, so members may be added at the end.
/// </summary>
public enum ObjectiveFamily
{
    None = 0,
    Departments,
    DepartmentLevel,
    Staff,
    StaffInBreakRoom,
    Surgeries,
    SurgeriesNotGrind,
    SurgeriesSucceed,
    CyclesPerDepartment,
    PatientsDischarged,
    CashFromDepartments,
    RecruitPurchased,
    RushConstructions,
    RushUpgrades,
    TrainingUsed,
    PlayerLevel,
    HospitalExpansion,
    ResearchTreeLevel,
    Donation,
}
