/*
 * Names each sound cue, with explicit starting values that split the cues into ranges: interface
 * buttons from 0, surgery from 20, hospital from 60, narrative from 80, and accept buttons with
 * Qte cues from 92.
 */
using UnityEngine;

public enum AudioEventsType
{
    None = 0,
    ButtonOnPurchase,
    ButtonClaim,
    ButtonCancel,
    RecruitmentFolderReveal,
    GachaCardReveal,
    ButtonUpgrade,
    GachaCardDuplicate,
    NewScreen,
    ButtonWarning,
    FolderMovement,
    /// <summary>
    /// Restarting at 20 leaves 11 to 19 free after FolderMovement (10), and this group runs up to
    /// UseSuctionLoop at 49.
    /// </summary>
    ButtonSelectSurgery = 20,
    TrayEnterOrExit,
    ApplyStitch,
    SurgeryCompleted,
    DropWoodOnTray,
    DropGlassOnTray,
    PlaceMetalPlateOnBone,
    UseLaserIntro,
    PickUpBone,
    PlaceBackBone,
    PickUpMetal,
    UseApplicatorStart,
    UseApplicatorLoop,
    UseScalpelStart,
    UseScalpelLoop,
    UseLaserLoop,
    ReleaseTumor,
    ButtonPause,
    WrongToolSelected,
    ToolSelected,
    HealBurnAction,
    RemoveTumorAction,
    OperationIdle,
    GoodFeedback,
    RemoveMetalAction,
    RemoveGlassAction,
    RemoveWoodAction,
    ReleaseMetalInTray,
    ReleaseWoodInTray,
    UseSuctionLoop,
    /// <summary>
    /// Hospital cues take 60 to 71, ending with DepartmentAlertTriggered.
    /// </summary>
    ButtonSelectHospital = 60,
    CollectDepartmentCash,
    OperatingRoom,
    ExaminationRoom,
    BreakRoom,
    AmbulanceGarage,
    Ward,
    Reception,
    ICU,
    EmergencyRoom,
    CleanRoom,
    DepartmentAlertTriggered,
    /// <summary>
    /// Narrative cues take 80 to 91.
    /// </summary>
    NarrativeNormal = 80,
    NarrativeGood,
    NarrativeFunny,
    NarrativeSomethingHappened,
    NarrativeSomethingSeriousHappened,
    NarrativeSomeoneDied,
    NarrativeRelief,
    NarrativeBadNews,
    NarrativeAnger,
    NarrativeSurprise,
    NarrativeAmbient,
    NarrativeMainTheme,
    ButtonAccept_A = 92,
    ButtonAccept_B,
    ButtonAccept_C,
    ButtonAccept_D,
    ButtonAccept_E,
    ButtonAccept_F,
    ButtonAccept_G,
    ButtonAccept_H,
    ButtonAccept_I,
    ButtonAccept_J,
    QteSuccess,
    QteFailed,
    QteDesfibrilatorCharge,
    QteDesfibrilatorDischarge,
    QteDesfibrilatorButton,
    QteAlert,
    QTESlimySound,
    QTEPlasticCap,
    QTEPounding,
    QTEPlasticKnobTurning,
    QTEPlungerPressing,
    QTEMechanicalSucking,
    QTEAirMaskSplit,
    /// <summary>
    /// QTEAirMaskSplit above is 114 and 115 to 117 belong to the boost cues below, so a member
    /// inserted after QTEAirMaskSplit would take 115 and share its value with
    /// BoostPatientsGenerator.
    /// </summary>
    QTEIntubationSaliva = 118,
    QTEIntubationTubeSlide,
    /// <summary>
    /// Set to 115, so the three boost cues fill 115 to 117, between the two Qte runs.
    /// </summary>
    BoostPatientsGenerator = 115,
    BoostBeds,
    BoostBreakRoomEnergyRegen,
}
