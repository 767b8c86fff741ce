/// <summary>
/// Carries the finished and next season for the season-end pop-up; a null NewSeason means none
/// follows.
/// </summary>
public class MissionSeasonEndPopUpModel : PopUpModel
{
    public MissionSeasonsEntriesData FinishedSeason;
    public MissionSeasonsEntriesData NewSeason;
    public bool EnabledFromDebugMenu;

    public MissionSeasonEndPopUpModel()
    {
        this.popUpIndex = PopUpSceneIndex.SeasonEndsPopUp;
    }
}
