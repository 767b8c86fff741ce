using UnityEngine;

/// <summary>
/// Three boost kinds valued 0 to 2; AudioEventsType gives each one a matching cue, numbered 115 to
/// 117.
/// </summary>
public enum GameBoostType
{
    PatientsGenerator = 0,
    Beds,
    BreakRoomEnergyRegen
}
