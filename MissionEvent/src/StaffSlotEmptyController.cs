/*
 * Opens the store on the recruitment tab when the empty-slot button is pressed. onButtonPressed
 * plays the click sound, shows the server loading overlay and starts WaitAndShowStore, which adds
 * the store scene and hides the staff tray once that completes. init must be called first to
 * provide the scene controller.
 */
using UnityEngine;
using System.Collections;

public class StaffSlotEmptyController :MonoBehaviour 
{
	private HospitalMainViewController _sceneController;

	public void init(HospitalMainViewController sceneController)
	{
		_sceneController = sceneController;
	}


	public void onButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
		StartCoroutine(WaitAndShowStore());
	}

	private IEnumerator WaitAndShowStore()
	{
		StoreSceneModel model = new StoreSceneModel();
		model.hospitalController = _sceneController;
		model.storeInitTab = StoreTabsType.Recruitment;
		model.disableOtherTabsButConsumables = true;
		yield return StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model, true, false, false));
		// Runs only after the store scene add has finished.
		_sceneController.StaffTrayManager.hideTray();
	}
}
