using UnityEngine;

/// <summary>
/// Five item categories valued 0 to 4, with Max at 5.
/// </summary>
public enum ItemTypeEnum
{
    StaffCard = 0, 
    TrainingItem,
    ConsumableItem,
    CurrencyType,
    ResearchResourceType,
    Max
}
