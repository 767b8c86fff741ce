/// <summary>
/// Screens that have a tutorial; TutorialData rows are keyed by these names.
/// </summary>
public enum TutorialId
{
    MainHospitalScreen = 0,
    ManagementMode,
    MissionReel,
    NarrativeScreen,
    Surgery,
    Store,
    InfoScreen,
    EpisodeCollection
}
