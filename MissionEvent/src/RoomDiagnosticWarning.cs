/// <summary>
/// Why a department is blocked, or what status icon it shows. Max stands for "no warning".
/// </summary>
public enum RoomDiagnosticWarning
{
    Capacity,
    Function,
    StaffEfficiency,
    StaffEnergy,
    RunningResearch,
    Idle,
    MoraleIdle,
    NotEnoughPatients,
    None,
    Blank,
    Max
}
