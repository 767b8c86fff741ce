/*
 * Shows and hides the surgery selection menu and starts a grinding surgery from it. Init hides the
 * menu and links each configured button to this object. showSurgeryMenu unlocks buttons by
 * narrative progress and opens the menu through ToggleMenu, which also switches the last scene
 * camera and game input. OnButtonClick builds the operation model, closes the menu, loads the
 * operation scene and logs an analytics key for the operation type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SurgeryMenuLogic : MonoBehaviour 
{
	[SerializeField] private Canvas surgeryMenuCanvas;
	[SerializeField] private Animator surgeryMenuAnimator;
	[SerializeField] private List<buttonsActivationConfig> buttonsConfiguration = new List<buttonsActivationConfig>();

	public bool IsActive
	{
		get
		{
			return surgeryMenuCanvas.enabled;
		}
	}

	public void Init(HospitalMainViewController controller)
	{
		surgeryMenuCanvas.enabled = false;
		surgeryMenuAnimator.gameObject.SetActive(false);
        // The last scene camera is on while the menu is closed, matching ToggleMenu(false).
        SceneTransitionManager.Instance.ToggleLastSceneCamera(null, true);

		foreach (buttonsActivationConfig config in buttonsConfiguration)
		{
			config.button.Init(this);
		}

	}

	private void ToggleMenu(bool enable)
	{
		surgeryMenuCanvas.enabled = enable;
		surgeryMenuAnimator.gameObject.SetActive(enable);
        SceneTransitionManager.Instance.ToggleLastSceneCamera(null, !enable);
        // Opening the menu turns input off. Closing turns it back on only if it is not already
        // active.
        if (enable)
        {
            InputManager.Instance.DeactivateInput(true);
        }
        else if (!InputManager.Instance.IsInputActive())
		{
			InputManager.Instance.ActivateInput();
		}
	}

	public void OnBackButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
		ToggleMenu(false);
		Singleton<AnalyticsManager>.Instance.UiElement("SURG_001");
	}

	[System.Serializable]
	public class buttonsActivationConfig
	{
		public SurgeryButtonLogic button;
		/// <summary>
		/// The lowest MainNarrativeThread value at which the button is unlocked; at exactly this
		/// value the button also shows the new-surgery badge.
		/// </summary>
		public int minMainThreadToActive;
	}

	public void OnButtonClick(OperationTypes buttonType)
	{
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
        OperationMainViewModel model = new OperationMainViewModel();
		model.operationType = buttonType;
		// If the general data has no entry for this key, model.difficulty keeps its default value.
		if (DataManager.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.DefaultGrindingOpDifficulty, out GeneralDataData genData))
		{
			model.difficulty = genData.Intvalue;
		}
		model.reputation = 0;
		model.isGrindingSurgery = true;
		SceneTransitionManager.Instance.menuBeforeOperation = MenuBeforeOperationEnum.Surgeries;
		ToggleMenu(false);

		StartCoroutine(SceneTransitionManager.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, model));

		// Operation types not listed log an error and are reported under this fallback key.
		string analyticsKey = "SURG_000";
		switch (buttonType)
		{
			case OperationTypes.Stitch: analyticsKey = "SURG_002"; break;
			case OperationTypes.Polyp: analyticsKey = "SURG_003"; break;
			case OperationTypes.BoneFix: analyticsKey = "SURG_004"; break;
			case OperationTypes.ObjectRemoval: analyticsKey = "SURG_005"; break;
			case OperationTypes.Tumor: analyticsKey = "SURG_006"; break;
            case OperationTypes.Brain: analyticsKey = "SURG_007"; break;
            default: GameLog.LogError("Unknown operation type entry for analytics!! type: " + buttonType.ToString());
				break;
		}

		Singleton<AnalyticsManager>.Instance.UiElement(analyticsKey);
	}

	public void showSurgeryMenu(bool forceShowAllSurgeries = false)
	{	
		foreach (buttonsActivationConfig config in buttonsConfiguration)
		{
			// Example with MainNarrativeThread 5: a threshold of 5 shows the button with the
			// badge, 3 shows it without the badge, and 7 locks it. A locked button keeps whatever
			// active state it already had. Forcing all surgeries still sets the badge only on an
			// exact match.
			if (forceShowAllSurgeries || Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread >= config.minMainThreadToActive)
			{
				//Show button
				config.button.gameObject.SetActive(true);

				//Toggle new surgery icon
				bool newIcon = Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread == config.minMainThreadToActive;
				config.button.ToggleNewSurgeryIcon(newIcon);

				config.button.ToggleLockedState(false);
			}
			else
			{
				config.button.ToggleLockedState(true);
			}
		}
		// The menu opens after every button has been updated.
		ToggleMenu(true);
	}

}
