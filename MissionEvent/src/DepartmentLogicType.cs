using UnityEngine;

/// <summary>
/// Department behaviour kinds; None is 0, the eight real kinds run 1 to 8, and Max is 9.
/// </summary>
public enum DepartmentLogicType
{
    None = 0,
    PatientGenerator,
    CashGenerator,
    SecondaryCashGenerator,
    CashLimiter,
    EnergyRegenerator,
    ContentUnlocker,
    Research,
    ExpansionFloor,
    Max
}
