/*
 * Lists call-to-action targets from Watch (0) to EventStart (19); Max, at 20, equals the number of
 * real members.
 */
using UnityEngine;

public enum CallToActionType
{
    Watch = 0,
    BuildShop,
    Operate,
    RecluitmentShop,
    HardCurrencyShop,
    ItemShop,
    Manage,
    CollectReward,
    OperateScreen,
    MissionStates,
    Info,
    FBLoginInfo,
    StaffCollection,
    EpisodePiecePopUp,
    Research,
    Grind,
    CollectFail,
    Donation,
    GoToEventWorld,
    EventStart,
    Max
}
