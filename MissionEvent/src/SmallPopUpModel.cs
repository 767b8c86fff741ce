/// <summary>
/// Options for a small pop-up, which uses the base small pop-up scene by default.
/// </summary>
public class SmallPopUpModel : PopUpModel
{
    public bool isError = false;
    public string secondaryTitleKey = string.Empty;
    public bool showWarningIcons = true;

    public SmallPopUpModel()
    {
        popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
    }
}
