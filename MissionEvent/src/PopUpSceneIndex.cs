/// <summary>
/// The pop-up scenes that PopUpManager opens by the model's popUpIndex.
/// </summary>
public enum PopUpSceneIndex
{
    /// <summary>
    /// PopUpManager loads the scene named by popUpIndex.ToString(), so each member's name must
    /// match a scene name exactly, and renaming one changes the scene loaded; BasePopUp is the
    /// index a new PopUpModel starts with.
    /// </summary>
    BasePopUp,
    BaseSmallPopUp,
    BaseSmallPopUpNotClose,
    InternetNotDetectedPopUp,
    GameVersionErrorPopUp,
    StoreRewardPopUpScene,
    StoreOfferPopUp,
    PurchaseRewardPopUp,
    ResourcesOfferPopUp,
    RewardVideoPopUp,
    RoomBeds,
    RoomInfo,
    RoomInfoRegenerator,
    DiagnosticWindow,
    UpgradeConfirmationPopUp,
    RushConfirmationPopUp,
    RushPassiveMissionPopUp,
    MissionRewardPopUpScene,
    SeasonEndsPopUp,
    EpisodeRewardPopUp,
    EventRewardPopUpScene,
    RankUpPopUpScene,
    PlayerNamePopUp,
    HospitalNamePopUp,
    FacebookLikePopUp,
    RateUsPopUp,
}
