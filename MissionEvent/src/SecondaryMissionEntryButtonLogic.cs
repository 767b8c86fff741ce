/*
 * Runs one list button for a secondary mission on the mission canvas. Init fills it from a config
 * entry and the player's active mission record, setting colors, title text and the staff
 * categories and skills the mission needs. Selecting the button fills the shared description panel
 * with difficulty, button label and a formatted description. While the button is enabled, Update
 * polls the mission state on a timer: it advances the progress slider, and when the state moves
 * from InList to CompletedWaitPrize it switches the button to a claim look. Other members read the
 * config and mission data that Init stores.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SecondaryMissionEntryButtonLogic : MissionEntryButtonBase
{
	/// <summary>
	/// Starts as the type passed to Init and becomes CollectReward in updateCompleted. It picks the
	/// icon sprite and is forwarded to the controller when the description is clicked.
	/// </summary>
	private CallToActionType _callToActionType;

	private ProfileActiveSecondaryMissionData _missionData;

	private SecondaryMissionDataEntriesData _missionConfig;

	/// <summary>
	/// Holds the state seen on the previous timer tick and is written on every tick.
	/// updateCompleted acts only when this is InList, so the claim restyle runs once per observed
	/// transition and not on every tick.
	/// </summary>
	private MissionStates _lastState;

	public ProfileActiveSecondaryMissionData MissionData
	{
		get
		{
			return _missionData;
		}
	}

	public void Init(MissionMainCanvasLogic controller, SecondaryMissionDataEntriesData missionConfig, CallToActionType type, int listIdx, ProfileActiveSecondaryMissionData missionData, MissionDescriptionLogic missionDescriptionLogic, bool isNew = false)
	{
		// Returns before any field is set, so _missionConfig stays null and Update does nothing
		// for this button.
		if (missionConfig == null)
		{
			_button.enabled = false;
			return;
		}
		_missionConfig = missionConfig;
		_missionId = missionData.id;
		_missionDescriptionLogic = missionDescriptionLogic;
		_uiController = controller;
		// textToUseNumber picks one entry from the config's title, description and success
		// description arrays, and the same index is used for all three.
		_descriptionText.text = ScriptLocalization.Get(missionConfig.Missiontitle[missionData.textToUseNumber]);
		_isShowingDescription = false;
		_callToActionType = type;
		_ctaIcon = _uiController.CallToActionImageGroup.GetSprite(_callToActionType);
		_missionData = missionData;
		_slider.value = Singleton<SecondaryMissionManager>.Instance.getProgress(missionData);
		_callToActionIcon.sprite = _ctaIcon;
		_listIdx = listIdx;
		_newOverlay.SetActive(isNew);
		// Operation missions get the active colors and "Active" label, while all other families
		// get the objective colors and label.
		if (MissionManager.isOperationMission(missionConfig.OBJECTIVEFAMILY))
		{
			_bgColor = _uiController.MissionBgColorsConfig.activeBgColor;
			_borderColor = _uiController.MissionBgColorsConfig.activeBorderColor;
			_missiontype.text = ScriptLocalization.Get("General/Message_Active");
		}
		else
		{
			_bgColor = _uiController.MissionBgColorsConfig.objectiveBgColor;
			_borderColor = _uiController.MissionBgColorsConfig.objectiveBorderColor;
			_missiontype.text = ScriptLocalization.Get("General/Message_Objective");
		}
		_staffCategoryNeeded.Clear();
		_staffStatNeeded.Clear();
		// Staff and Staffskillrequired are read as arrays with matching indexes, and the loop
		// stops at the first "NONE". For example, Staff = {A, NONE, B} yields only A. Each staff
		// slot adds exactly one entry to each list, so the two lists stay aligned by index, and
		// TrainingItemTypes.Max marks a slot with no required skill.
		for (int i = 0; i < missionConfig.Staff.Length; i++)
		{
			if (missionConfig.Staff[i] == "NONE")
			{
				break;
			}
			_staffCategoryNeeded.Add(Constants.ParseEnum<StaffCategory>(missionConfig.Staff[i]));
			if (missionConfig.Staffskillrequired[i] != "NONE")
			{
				_staffStatNeeded.Add(Constants.ParseEnum<TrainingItemTypes>(missionConfig.Staffskillrequired[i]));
			}
			else
			{
				_staffStatNeeded.Add(TrainingItemTypes.Max);
			}
		}
		// Checked after the family branch so that a completed mission's colors replace the active
		// or objective colors.
		if (_missionData.missionState == MissionStates.CompletedWaitPrize)
		{
			_bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
			_borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;
		}
		_buttonBackground.color = _bgColor;
		_buttonBorder.color = _borderColor;
		_magnifierButton.color = _borderColor;
		_selectedGroup.SetActive(false);
		bool isWaitingForPrize = _missionData.missionState == MissionStates.CompletedWaitPrize;
		_activeButtonSymbol.SetActive(!isWaitingForPrize);
		_claimButtonSymbol.SetActive(isWaitingForPrize);
		_inProgress.SetActive(false);
		updateLockedState(false, 0);
		UpdateMissionRequirementStatus();
	}

	public override void OnClick()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		// While the description is already showing, a click only plays the sound.
		if (!_isShowingDescription)
		{
			hideAllStaffBoosts();
			OnSelect();
		}
	}

	public override void OnSelect()
	{
		// Base selection, static panel text and rewards are set first. If the difficulty lookup
		// then fails, it logs and returns before the button label and description text are
		// updated.
		if (!_isShowingDescription)
		{
			base.OnSelect();
			updateLockedState(false, 0);
			setStaticDescriptionState(false);
			setRewardsAndTimesWithBonuses();
			DifficultyDataData difficultyData = null;
			if (!Singleton<DataManager>.Instance.DifficultyDataMap.TryGetValue(_missionConfig.Difficulty, out difficultyData))
			{
				GameLog.LogError("Couldn't load difficulty data for difficulty: " + _missionConfig.Difficulty);
				return;
			}
			if (MissionManager.isOperationMission(_missionConfig.OBJECTIVEFAMILY))
			{
				_missionDescriptionLogic.difficultyGroup.SetActive(true);
				_missionDescriptionLogic.difficultyText.text = ScriptLocalization.Get(difficultyData.Difficultynamekey);
				// Each background is hidden and then shown again if any of its targetDifficulties
				// equals the level. Several backgrounds can therefore show at once if their lists
				// share a level.
				foreach (BriefSceneController.DifficultyImage difficultyImage in _missionDescriptionLogic.operationDifficultyBackgrounds)
				{
					difficultyImage.target.gameObject.SetActive(false);
					foreach (int targetDifficulty in difficultyImage.targetDifficulties)
					{
						if (targetDifficulty == difficultyData.Difficultylevel)
						{
							difficultyImage.target.gameObject.SetActive(true);
						}
					}
				}
			}
			else
			{
				_missionDescriptionLogic.difficultyGroup.SetActive(false);
				foreach (BriefSceneController.DifficultyImage difficultyImage in _missionDescriptionLogic.operationDifficultyBackgrounds)
				{
					difficultyImage.target.gameObject.SetActive(false);
				}
			}
			if (_missionData.missionState == MissionStates.CompletedWaitPrize)
			{
				_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("MissionList/Mission_Complete_Button");
				_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionConfig.Successdescription[_missionData.textToUseNumber])));
			}
			else
			{
				// The label shows whether the panel allows this objective's call to action. Start
				// and Locked only change text here, because interactability is set by
				// UpdateMissionRequirementStatus.
				if (_missionDescriptionLogic.CanTriggerMissionCallToAction(_missionConfig.OBJECTIVEFAMILY, _missionConfig.Objectiveid))
				{
					_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Start");
				}
				else
				{
					_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Locked");
				}
				_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionConfig.Missiondescription[_missionData.textToUseNumber])));
			}
		}
	}

	public override void setStaticDescriptionState(bool isMissionLocked)
	{
		base.setStaticDescriptionState(isMissionLocked);
		_missionDescriptionLogic.titleText.text = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionConfig.Missiontitle[_missionData.textToUseNumber]));
		_missionDescriptionLogic.roomGroup.SetActive(false);
		_missionDescriptionLogic.timeGroup.SetActive(false);
		_missionDescriptionLogic.button.interactable = true;
		_missionDescriptionLogic.requirementsGroup.SetActive(false);
		_missionDescriptionLogic.reputationGroup.SetActive(false);
		// The staff picker shows only when Init found at least one staff slot. It receives
		// setRewardsAndTimesWithBonuses as a callback, and its last flag is true only while the
		// mission is InList.
		_missionDescriptionLogic.missionStaffController.gameObject.SetActive(_staffCategoryNeeded.Count > 0);
		_missionDescriptionLogic.missionStaffController.init(this, _missionData, null, _uiController.getHospitalController(), setRewardsAndTimesWithBonuses, _missionData.missionState == MissionStates.InList);
		UpdateMissionRequirementStatus();
	}

	public override void setRewardsAndTimesWithBonuses()
	{
		// Runs on select and through the staff picker callback, so rewards and requirement status
		// are refreshed together after staff changes.
		updateMissionRewards(_missionConfig.Missionrewardtype, _missionConfig.Missionrewardamount, _missionData);
		UpdateMissionRequirementStatus();
	}

	private string addDescritionInfo(string baseText)
	{
		// Fills {0} with Objectiveamount and {1} with a target name, which stays empty for every
		// family except the two below. For example, a StaffInBreakRoom objective whose Objectiveid
		// parses to a staff category puts that category's localized name in {1}.
		string targetName = string.Empty;
		StaffCategory category;
		if (_missionConfig.OBJECTIVEFAMILY == ObjectiveFamily.StaffInBreakRoom)
		{
			category = Constants.ParseEnum<StaffCategory>(_missionConfig.Objectiveid);
			targetName = ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(category));
		}
		else if (_missionConfig.OBJECTIVEFAMILY == ObjectiveFamily.CyclesPerDepartment)
		{
			DepartmentType departmentType = Constants.ParseEnum<DepartmentType>(_missionConfig.Objectiveid);
			targetName = Constants.GetDepartmentLocalizedNameByCategory(departmentType);
		}
		return string.Format(baseText, _missionConfig.Objectiveamount, targetName);
	}

	public override void onDescriptionClick()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		// Passes the current call-to-action type, which is CollectReward once updateCompleted has
		// run.
		StartCoroutine(_uiController.OnSecondaryMissionButtonClick(_missionConfig, _callToActionType, _listIdx, _missionData));
	}

	private void Update()
	{
		if (_missionConfig == null)
		{
			return;
		}
		// Work is throttled: the state check runs only once the accumulated time reaches
		// _updateTime, and then the timer resets.
		_timer += Time.deltaTime;
		if (_timer >= _updateTime)
		{
			_timer = 0f;
			MissionStates missionState = _missionData.missionState;
			// Other states neither move the slider nor restyle the button, but they are still
			// recorded in _lastState.
			switch (missionState)
			{
			case MissionStates.InList:
				updateProcessing();
				break;
			case MissionStates.CompletedWaitPrize:
				updateCompleted();
				break;
			}
			_lastState = missionState;
		}
	}

	private void updateProcessing()
	{
		_slider.value = Singleton<SecondaryMissionManager>.Instance.getProgress(_missionData);
	}

	private void updateCompleted()
	{
		if (_lastState != MissionStates.InList)
		{
			return;
		}
		_bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
		_borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;
		_buttonBackground.color = _bgColor;
		_buttonBorder.color = _borderColor;
		_magnifierButton.color = _borderColor;
		_slider.value = 1f;
		_callToActionType = CallToActionType.CollectReward;
		_ctaIcon = _uiController.CallToActionImageGroup.GetSprite(_callToActionType);
		_callToActionIcon.sprite = _ctaIcon;
		// Recolors the shared panel only while this button's description is open; otherwise the
		// next OnSelect shows the completed text.
		if (_isShowingDescription)
		{
			_missionDescriptionLogic.background.color = _bgColor;
			_missionDescriptionLogic.rewardBackground.color = _borderColor;
			_missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
			_missionDescriptionLogic.rewardText.color = _bgColor;
			_missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
			_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("MissionList/Mission_Complete_Button");
			_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionConfig.Successdescription[_missionData.textToUseNumber])));
		}
		_activeButtonSymbol.SetActive(false);
		_claimButtonSymbol.SetActive(true);
	}

	public void UpdateMissionRequirementStatus(bool updateDescription = true)
	{
		// isButtonEnabled decides whether the panel button can be clicked. It turns false only when the
		// mission is unfinished and the staff or energy requirements fail.
		bool isButtonEnabled = true;
		SecondaryMissionDataEntriesData missionConfig = _missionConfig;
		// The staff and energy check runs even when updateDescription is false, although only the
		// branch below uses its result.
		bool hasRequirements = MissionManager.hasStaffAndEnergy(_missionData.staffIds, missionConfig.Staff, missionConfig.Staffenergyrequired, missionConfig.Staffskillrequired, missionConfig.Staffskilllevelrequired);
		bool currentMissionFinished = GetCurrentMissionFinished();
		if (updateDescription)
		{
			if (!currentMissionFinished)
			{
				if (!hasRequirements)
				{
					isButtonEnabled = false;
				}
			}
			else
			{
				// A finished mission is treated as meeting its requirements, so the panel and
				// requirement group never show it as blocked.
				hasRequirements = true;
				_missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;
				_slider.gameObject.SetActive(currentMissionFinished);
			}
			_missionDescriptionLogic.button.interactable = isButtonEnabled;
			_requirementsGroup.Initialize(hasRequirements, true, false);
			_missionDescriptionLogic.SetMissionRequirementStatus(hasRequirements || currentMissionFinished, true, false, currentMissionFinished, missionConfig.Staffenergyrequired, missionConfig.Staffskillrequired, missionConfig.Staffskilllevelrequired);
		}
		// The slider and the requirements group are never both shown. The requirements group
		// appears only for an unfinished mission with staff slots. The slider appears otherwise,
		// except for operation missions. For example, a finished operation mission shows neither.
		bool hasStaffRequirements = !currentMissionFinished && _staffCategoryNeeded.Count > 0;
		_requirementsGroup.gameObject.SetActive(hasStaffRequirements);
		_slider.gameObject.SetActive(!hasStaffRequirements && !MissionManager.isOperationMission(_missionConfig.OBJECTIVEFAMILY));
		_missionDescriptionLogic.HandleResearchStartedStatus(missionConfig);
	}

	public bool GetCurrentMissionFinished()
	{
		// A Killed mission also counts as finished. Null mission data counts as unfinished.
		return _missionData != null && (_missionData.missionState == MissionStates.CompletedWaitPrize || _missionData.missionState == MissionStates.Killed);
	}

	public override void debugFinishMission()
	{
	}
}
