using UnityEngine;

//! Department UI configuration
/*!
This class holds all UI components that can be configured per department.
Also references for UI buttons, such as cash collection button and status button.
*/
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

/// <summary>
/// Per-department UI references; the button handlers forward to DepartmentObjectLogic, which has to
/// be assigned before any click arrives.
/// </summary>
public class DepartmentUiConfig: MonoBehaviour
{
	public GameObject patientPathUIContainer;		//!< Container for UI that can be hidden if player goes to edit mode
	public GameObject roomUiActiveGroup;		//!< Group of config that will appear only when room is active
	public GameObject roomUiBuildingGroup;		//!< Group of config that will appear only when room is Building
	public TimeLabelLogic buildingLabelTimeLogic;

	public GameObject roomUiWarningGroup;		//!< Group of config that will appear only when need fix status
	public Image roomUiWarningIcon;				//!< Icon to change image

	public GameObject roomUiStatusGroup;		//!< Group of config that will appear only when today need actions
	public Image roomUiStatusIcon;				//!< Icon to change image
	
	public GameObject roomUiCycleGroup;			//!< Group of config that will appear only when room has cycle
	public Text cycleTimeText;					//!< Text to show cycle time
	public Slider cycleTimeSlider;				//!< Slider of cycle time
	public Image cycleIcon;						//!< Icon to change image
	public DepartmentPassiveMissionUiLogic roomPassiveMissionGroup; //!< Group of config that will appear the passive mission status

	public GameObject roomEditGroup;			//!< Group of config that will appear only if edit mode is true
	public DepartmentEfficiencyLogic efficiencyLogic;
	
	public GameObject roomUiActiveCollectedGroup;//!< Group of config that will appear only when on work cycle done
	public Text roomUiActiveCollectedValue;		//!< Text to show collected value
	public DepartmentEditStaffLogic editStaffLogic;
	#region warning icons

	[Header("Warning Textures")]
	public Sprite warningCapacityTexture;
	public Sprite warningFunctionTexture;
	#endregion
	#region cycle icons

	[Header("Cycle Textures")]
	public Sprite cyclePatientTexture;
	public Sprite cycleMoneyTexture;
	public Sprite cycleBedsTexture;
	public Sprite cycleEnergyTexture;
	public Sprite cycleContentUnlockerTexture;
	public Sprite cycleResearch;
	#endregion
	#region stats groups

	[Header("Staff Boosts")]
	public GameObject _staffBoostContainer;
	public StaffBoostHUDHandler _staffBoostSkillHandler;
	public StaffBoostHUDHandler _staffBoostEmpathyHandler;
	#endregion
	#region department passive boost

	[Header("Department Boost")]
	[SerializeField]
	private GameObject _onBoostActiveGo;
	[SerializeField]
	private GameObject _onBoostRecentlyStartedGo;
	[SerializeField]
	private float _showBoostRecentlyStartedDelay = 2;
	#endregion

	#region department alerts

	[System.Serializable]
	public class DepartmentAlertsConfig
	{
		public DailyGrindRoom.GrindRoomState alertState;
		public GameObject[] objectsToEnableOnState;
		public GameObject[] objectsToDisableOnState;
		public Text cycleTimeTextForAlert;
		public string cycleTimeTextKey;
		public bool useInteractionButton;
	}

	[Header("Department Alerts")]
	[SerializeField]
	private DepartmentAlertsConfig[] _departmentAlertsConfig;
	#endregion

	private DepartmentObjectLogic _departmentObjectLogic;

	public DepartmentObjectLogic DepartmentObjectLogic
	{
		get { return _departmentObjectLogic; }
		set { _departmentObjectLogic = value; }
	}

	public void OnCollectCashButtonClick()
	{
		_departmentObjectLogic.OnCollectCashButtonClick();
	}
	
	public void OnAttentionButtonClick()
	{
		// Attention and status clicks go through only when the department logic allows them.
		if (_departmentObjectLogic.canDoAttentionOrStatusClickLogic())
		{
			_departmentObjectLogic.OnAttentionButtonClick();
		}
	}
	public void OnStatusButtonClick()
	{
		if (_departmentObjectLogic.canDoAttentionOrStatusClickLogic())
		{
			_departmentObjectLogic.OnStatusButtonClick();
		}

	}
	
	public void OnPassiveMissionButtonClick()
	{
		var missionMainSceneModel = new MissionMainSceneModel
		{
			sceneController = _departmentObjectLogic.getSceneController(),
			selectedPassiveMission = _departmentObjectLogic.getPassiveMission()
		};
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MissionMainScene, missionMainSceneModel));
		
	}

	public void onToggleEditMode(bool editModeEnabled)
	{
        // The patient path UI is hidden while editing, and leaving edit mode also hides the staff
        // boosts.
        patientPathUIContainer.SetActive(!editModeEnabled);
        
        if (!editModeEnabled) 
        {
	        hideAllStaffStatsBoosts();
        }
    }

	public void onToggleStaffStatsBoosts(TrainingItemTypes trainingStat, float _totalStaffBoost, bool show)
	{
		StaffBoostHUDHandler statsGroup = null;
		// Only Skill and Empathy have handlers; other stats update no handler but still reach the
		// container logic below.
		switch (trainingStat)
		{
		    case TrainingItemTypes.Skill:
		        statsGroup = _staffBoostSkillHandler;
		        break;

		    case TrainingItemTypes.Empathy:
		        statsGroup = _staffBoostEmpathyHandler;
		        break;
		}
        
		if (statsGroup != null)
		{
		    statsGroup.set(_totalStaffBoost);
		}

		// Content unlocker departments never show the boost container.
		if (_departmentObjectLogic.GetDepartmentLogicType() == DepartmentLogicType.ContentUnlocker)
		{
			_staffBoostContainer.SetActive(false);
		}
		else
		{
			// The container is only ever shown here; hiding it happens on content unlockers or
			// when leaving edit mode.
			if (show && _totalStaffBoost > 0) 
			{
				_staffBoostContainer.SetActive(show);
			}
		}
	}
    
    void hideAllStaffStatsBoosts()
    {
        _staffBoostContainer.SetActive(false);
    }

	public void HighlightActiveBoost(bool state,bool recentlyUnlocked = false)
	{
		if (_onBoostActiveGo != null)
		{
			_onBoostActiveGo.SetActive(state);
		}
		
		// The coroutine runs on GameBoostsManager so it can be started even when this object is
		// inactive; the recently started marker is only requested while the boost is active.
		Singleton<GameBoostsManager>.Instance
			.StartCoroutine(HandleDelayedGameBoostRecentlyUnlockedState(state ?  recentlyUnlocked : false));

	}
	
	
	/// <summary>
	/// Shut down this coroutine if the object is not active
	/// </summary>
	private IEnumerator<WaitForSeconds> HandleDelayedGameBoostRecentlyUnlockedState(bool state)
	{
		// For an inactive room the marker is turned off and nothing waits.
		if (!gameObject.activeInHierarchy)
		{
			Debug.LogWarning("Invalid room detected for start/stop animation",this);
			if (_onBoostRecentlyStartedGo != null)
			{
				_onBoostRecentlyStartedGo.SetActive(false);
			}
			yield break; ;
		}
        
		if (_onBoostRecentlyStartedGo == null)
			yield break;
        
		if (!state)
		{
			_onBoostRecentlyStartedGo.SetActive(false);
			yield break;
		}
		// The marker appears after _showBoostRecentlyStartedDelay seconds, 2 by default.
		yield return new WaitForSeconds(_showBoostRecentlyStartedDelay);
		_onBoostRecentlyStartedGo.SetActive(true);
	}
	
	public void onChangeRoomAlertState(DailyGrindRoom.GrindRoomState newState)
	{
		// Only the first config whose state matches is applied; objects shown for an earlier state
		// stay as they are unless this config turns them off.
		int alertConfigLength = _departmentAlertsConfig.Length;
		for (int alertIdx = 0; alertIdx < alertConfigLength; alertIdx++) {

			var alertConfig = _departmentAlertsConfig[alertIdx];
			int numReferences;
			var objectsToEnableOnState = alertConfig.objectsToEnableOnState;
			var objectsToDisableOnState = alertConfig.objectsToDisableOnState;

			if(alertConfig.alertState == newState)
			{
					
				
				// Localized text is set only when both the text and its key are given.
				if (alertConfig.cycleTimeTextForAlert != null && alertConfig.cycleTimeTextKey != string.Empty)
				{
					alertConfig.cycleTimeTextForAlert.text = ScriptLocalization.Get(alertConfig.cycleTimeTextKey);
				}
				numReferences = objectsToEnableOnState.Length;
				for(int objIdx = 0; objIdx < numReferences; objIdx++){
					if (objectsToEnableOnState[objIdx] != null)
						objectsToEnableOnState[objIdx].SetActive(true);
				}
				
				numReferences = objectsToDisableOnState.Length;
				for(int objIdx = 0; objIdx < numReferences; objIdx++){
					if (objectsToDisableOnState[objIdx] != null)
						objectsToDisableOnState[objIdx].SetActive(false);
				}
				break;
			}
		}
	}

	public void OnDailyGrindButtonClick()
	{
		
		var sceneController = _departmentObjectLogic.getSceneController();
		// Clicks are ignored while the scene is in selection state.
		if (sceneController.IsInSelectionState())
		{
			return;
		}
		
		var missionMainSceneModel = new MissionMainSceneModel
		{
		    sceneController = sceneController,
		    selectedGrindMission = Singleton<GrindMissionManager>.Instance.InListRoomByMissionData[_departmentObjectLogic.ProfileDepartmentData.RoomNumber],
		    startWithTaskTabSelected = true
		};
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MissionMainScene, missionMainSceneModel));
	}
}
