using UnityEngine;

/// <summary>
/// Consumable kinds from Hypothermy (0) to ResourceVaccine (9); Max is 10, one past the last.
/// </summary>
public enum ConsumableType
{
    Hypothermy = 0,
    Insurance ,
    Campaign ,
    TrainingCardBox ,
    EnergyNormal,
    EnergySilver  ,
    EnergyGold,
    ResourceBloodBag,
    ResourceStethoscope,
    ResourceVaccine, 
    Max
}
