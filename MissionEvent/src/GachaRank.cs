using UnityEngine;

/// <summary>
/// Three gacha ranks, with GOLD at 0, SILVER at 1 and NORMAL at 2.
/// </summary>
public enum GachaRank
{
    GOLD = 0,
    SILVER,
    NORMAL
}
