/// <summary>
/// The game's scenes. The hospital is named three ways in the code (the hospital view, the main game
/// scene, the hospital scene) and the event hospital three ways too: each set is one scene, so the
/// later names are aliases of the first one.
/// </summary>
public enum SceneIndexEnum
{
    HospitalMainView,
    IntroVideo,
    StoreScene,
    MissionMainScene,
    MissionNarrativeScene,
    OperationScene,
    GachaScene,
    VideoScene,
    MedicalResearchScene,
    MedicalResearchTreeScene,
    MedicalResearchTreeDetailScene,
    StaffInfoScene,
    StaffCollectionScene,
    EpisodeCollectionScene,
    EpisodeTitleScene,
    WelcomeOffer,
    TutorialListScene,
    PrerequisitesScene,
    FloorExpansionPrerequisitesScene,
    GodBoxesScene,
    EventHospital,
    EventStart,
    EventMissionScene,
    EventEnd,

    HospitalScene = HospitalMainView,
    MainGameScene = HospitalMainView,
    MissionEventScene = EventHospital,
    EventMapScene = EventHospital,
}
