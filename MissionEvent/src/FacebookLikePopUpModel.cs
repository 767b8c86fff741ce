/// <summary>
/// Pop-up data whose defaults show the warning icons and leave the secondary title hidden.
/// </summary>
public class FacebookLikePopUpModel : PopUpModel
{
	public bool isError;

	public string secondaryTitleKey = string.Empty;

	public bool showWarningIcons = true;

	public FacebookLikePopUpModel()
	{
		popUpIndex = PopUpSceneIndex.FacebookLikePopUp;
	}
}
