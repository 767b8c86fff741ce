using UnityEngine;

/// <summary>
/// Reward kinds from SoftCurrency (0) to DepartmentUnlock (16), with Max at 17.
/// </summary>
public enum MissionRewardType
{
    SoftCurrency = 0,
    Reputation,
    ConsumableHypothermy,
    ConsumableInsurance ,
    ConsumableCampaign ,
    TrainingCardEntry,
    ConsumableEnergyNormal,
    ConsumableEnergySilver,
    ConsumableEnergyGold,
    HardCurrency,
    Staff,
    EpisodePiece,
    /// <summary>
    /// Unlike ConsumableType, Stethoscope (12) comes before Bloodbag (13) here, whereas
    /// ConsumableType has ResourceBloodBag (7) before ResourceStethoscope (8), so the two orders
    /// don't line up.
    /// </summary>
    ResearchResourceStethoscope,
    ResearchResourceBloodbag,
    ResearchResourceVaccine,
    EventReputation,
    DepartmentUnlock,
    Max
}
