using UnityEngine;

/// <summary>
/// Min and Max markers bracket two menu groups: the top bar members take 1 to 5 between 0 and 6,
/// and the player top bar members take 8 to 12 between 7 and 13.
/// </summary>
public enum GodVoiceMenus
{
    MinTopBar = 0,
    Narrative,
    Operations,
    Missions,
    Info,
    Store,

    MaxTopBar,

    MinPlayerTopBar,

    Pacients,
    Beds,
    Reputation,
    Cash,
    HardCurrency,

    MaxPlayerTopBar,

}
