/// <summary>
/// Pop-up data: the scene to refresh, the default name key, and whether the paid change mode is on.
/// </summary>
public class HospitalNamePopUpModel : PopUpModel
{
	public HospitalMainViewController sceneController;

	public string DefaultHospitalName;

	public bool EnableNameChange;

	public HospitalNamePopUpModel()
	{
		popUpIndex = PopUpSceneIndex.HospitalNamePopUp;
	}
}
