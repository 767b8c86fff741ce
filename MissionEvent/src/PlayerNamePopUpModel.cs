/// <summary>
/// Pop-up data holding the localization key of the default player name.
/// </summary>
public class PlayerNamePopUpModel : PopUpModel
{
	public string DefaultPlayerName;

	public PlayerNamePopUpModel()
	{
		popUpIndex = PopUpSceneIndex.PlayerNamePopUp;
	}
}
