/*
 * Drives one event-mission entry and the shared description panel it fills when selected. Init
 * resolves the profile mission data, picks colors and the call-to-action icon, and collects staff
 * requirements, then calls OnSelect. OnSelect writes the title, colors, rewards, difficulty,
 * button text and description into the panel, and subscribes to campaign-end updates. A click on
 * the panel button starts a coroutine that either pays out a completed mission and leaves the
 * scene, or spends staff energy and triggers the mission's call to action. Update polls the
 * mission state on a timer and restyles the panel when the state goes from InList to
 * CompletedWaitPrize.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace MissionEvent
{
	public class EventMissionEntryButtonLogic : MissionEntryButtonBase
	{
		[SerializeField]
		private MissionCanvasBgColorsConfig _bgColorsConfig;

		[SerializeField]
		private MissionRewardSpriteConfig _rewardsSpriteConfig;

		[SerializeField]
		private MissionCallToActionSpriteConfig _callToActionSpriteConfig;

		public ProfileActiveMissionData MissionData
		{
			get;
			private set;
		}

		/// <summary>
		/// Set in Init and switched to CollectReward by updateCompleted; it decides which branch
		/// OnEventMissionButtonClick takes.
		/// </summary>
		private CallToActionType _callToActionType;

		private MissionStatus _missionStatus;

		/// <summary>
		/// State seen at the previous timed tick in Update. updateCompleted restyles only when this
		/// is InList, so the completed look is applied once, on the transition tick.
		/// </summary>
		private MissionStates _lastState;

		private HospitalMainViewController _hospitalMainViewController;

		private EventMissionSceneController _missionSceneController;

		/// <summary>
		/// Re-entry guard for OnEventMissionButtonClick. It is cleared only at the end of the
		/// call-to-action path, so after a reward claim later clicks stay ignored.
		/// </summary>
		private bool _ignoreButtonClick;

		/// <summary>
		/// True only while the reward animation coroutine is running.
		/// </summary>
		private bool _animatingRewards;

		/// <summary>
		/// Must run before the entry is used, because Update and every panel method read
		/// _missionStatus. MissionData is looked up by id in the manager's in-list missions, so it
		/// is null when that id is absent.
		/// </summary>
		public void Init(MissionStatus missionStatus, CallToActionType type, MissionDescriptionLogic missionDescriptionLogic, EventMissionSceneController sceneController)
		{
			_hospitalMainViewController = (Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType(SceneIndexEnum.EventHospital) as HospitalMainViewController);
			_missionDescriptionLogic = missionDescriptionLogic;
			_missionSceneController = sceneController;
			_missionStatus = missionStatus;
			MissionData = Singleton<MissionEventMissionManager>.Instance.InListMissions.Find((ProfileActiveMissionData w) => w.id == _missionStatus.id);
			// A mission that is already waiting for its prize starts with _lastState set to
			// InList, so the first timed tick in Update runs the completed restyle in
			// updateCompleted.
			if (_missionStatus.missionState == MissionStates.CompletedWaitPrize)
			{
				_lastState = MissionStates.InList;
			}
			_callToActionType = type;
			_ctaIcon = _callToActionSpriteConfig.GetSprite(_callToActionType);
			// Operation missions get the active colors and other missions the objective colors.
			// The completed colors below then override either choice.
			if (MissionManager.isOperationMission(missionStatus.missionData.OBJECTIVEFAMILY))
			{
				_bgColor = _bgColorsConfig.activeBgColor;
				_borderColor = _bgColorsConfig.activeBorderColor;
			}
			else
			{
				_bgColor = _bgColorsConfig.objectiveBgColor;
				_borderColor = _bgColorsConfig.objectiveBorderColor;
			}
			if (missionStatus.missionState == MissionStates.CompletedWaitPrize)
			{
				_bgColor = _bgColorsConfig.completeBgColor;
				_borderColor = _bgColorsConfig.completeBorderColor;
			}
			_staffCategoryNeeded.Clear();
			_staffStatNeeded.Clear();
			// Staff and Staffskillrequired are read as parallel arrays, and the first "NONE" in
			// Staff ends the list. A "NONE" skill is stored as TrainingItemTypes.Max so both lists
			// stay the same length. For example, Staff [A, B, NONE] with skills [X, NONE] gives
			// categories [A, B] and stats [X, Max].
			for (int i = 0; i < _missionStatus.missionData.Staff.Length; i++)
			{
				if (_missionStatus.missionData.Staff[i] == "NONE")
				{
					break;
				}
				_staffCategoryNeeded.Add(Constants.ParseEnum<StaffCategory>(_missionStatus.missionData.Staff[i]));
				if (_missionStatus.missionData.Staffskillrequired[i] != "NONE")
				{
					_staffStatNeeded.Add(Constants.ParseEnum<TrainingItemTypes>(_missionStatus.missionData.Staffskillrequired[i]));
				}
				else
				{
					_staffStatNeeded.Add(TrainingItemTypes.Max);
				}
			}
			// The in-progress marker is shown only while the mission is InList.
			_inProgress.SetActive(_missionStatus.missionState == MissionStates.InList);
			UpdateMissionRequirementStatus(true);
			OnSelect();
		}

		/// <summary>
		/// Makes this entry own the shared description panel. Each call adds
		/// setRewardsAndTimesWithBonuses to campaignEndAction once more, and OnDestroy removes one
		/// of those subscriptions.
		/// </summary>
		public override void OnSelect()
		{
			_missionDescriptionLogic.gameObject.SetActive(true);
			_missionDescriptionLogic.setDescriptionButton(this);
			Singleton<ConsumableManager>.Instance.campaignEndAction += setRewardsAndTimesWithBonuses;
			setStaticDescriptionState();
			setRewardsAndTimesWithBonuses();
			// With an unknown difficulty key the method returns after the title, colors and
			// rewards are set. The difficulty, button text, description and donation sections are
			// then left unchanged.
			if (!Singleton<DataManager>.Instance.DifficultyDataMap.TryGetValue(_missionStatus.missionData.Difficulty, out DifficultyDataData difficultyData))
			{
				GameLog.LogError("Couldn't load difficulty data for difficulty: " + _missionStatus.missionData.Difficulty);
				return;
			}
			if (MissionManager.isOperationMission(_missionStatus.missionData.OBJECTIVEFAMILY))
			{
				_missionDescriptionLogic.difficultyGroup.SetActive(true);
				_missionDescriptionLogic.difficultyText.text = ScriptLocalization.Get(difficultyData.Difficultynamekey);
				// Every background is hidden first. A background is then shown if its
				// targetDifficulties contains this mission's difficulty level.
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
			if (_missionStatus.missionState == MissionStates.CompletedWaitPrize)
			{
				_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("MissionList/Mission_Complete_Button");
				_missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionStatus.missionData.Successdescription));
				_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionStatus.missionData.Successdescription)));
			}
			else
			{
				// For department missions, a department of the objective type that is still under
				// construction gives the in-progress button text. Otherwise the text is Start or
				// Locked, depending on CanTriggerMissionCallToAction. A highlight sequence is
				// requested in both cases.
				if (_missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.Departments)
				{
					DepartmentType type = Constants.ParseEnum<DepartmentType>(_missionStatus.missionData.Objectiveid);
					DepartmentObjectLogic firstDepartmentOfTypeInConstruction = _hospitalMainViewController.GridLogic.GetFirstDepartmentOfTypeInConstruction(type);
					if (firstDepartmentOfTypeInConstruction != null)
					{
						_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/message_start_in_progress");
						Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);
					}
					else
					{
						if (_missionDescriptionLogic.CanTriggerMissionCallToAction(_missionStatus.missionData.OBJECTIVEFAMILY, _missionStatus.missionData.Objectiveid))
						{
							_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Start");
						}
						else
						{
							_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Locked");
						}
						Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);
					}
				}
				else
				{
					Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);
					if (_missionDescriptionLogic.CanTriggerMissionCallToAction(_missionStatus.missionData.OBJECTIVEFAMILY, _missionStatus.missionData.Objectiveid))
					{
						_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Start");
					}
					else
					{
						_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("General/Message_Locked");
					}
				}
				_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionStatus.missionData.Missiondescription)));
			}
			// The donation container is shown only for donation missions that are not finished. It
			// is set up with the donation type parsed from Objectiveid and the target amount.
			if (_missionDescriptionLogic.donationContainer != null)
			{
				if (_missionStatus.missionData.OBJECTIVEFAMILY != ObjectiveFamily.Donation || _missionStatus.missionState == MissionStates.CompletedWaitPrize)
				{
					_missionDescriptionLogic.donationContainer.gameObject.SetActive(false);
				}
				else
				{
					DonationTypes donationType = Constants.ParseEnum<DonationTypes>(_missionStatus.missionData.Objectiveid);
					_missionDescriptionLogic.donationContainer.gameObject.SetActive(true);
					_missionDescriptionLogic.donationContainer.init(_missionDescriptionLogic, _bgColorsConfig, donationType, _missionStatus.missionData.Objectiveamount);
				}
			}
		}

		/// <summary>
		/// Applies the parts of the panel that are fixed per entry. Background and border colors
		/// are swapped between the panel body and the reward area. It sets the icon and title,
		/// hides the room, time, requirements and reputation groups, and sets up the staff
		/// controller. The controller gets setRewardsAndTimesWithBonuses as its callback and is
		/// editable only while the mission is InList.
		/// </summary>
		public void setStaticDescriptionState()
		{
			_missionDescriptionLogic.background.color = _bgColor;
			_missionDescriptionLogic.rewardBackground.color = _borderColor;
			_missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
			_missionDescriptionLogic.rewardText.color = _bgColor;
			_missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
			_missionDescriptionLogic.titleText.text = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionStatus.missionData.Missiontitle));
			_missionDescriptionLogic.roomGroup.SetActive(false);
			_missionDescriptionLogic.timeGroup.SetActive(false);
			_missionDescriptionLogic.button.interactable = true;
			_missionDescriptionLogic.requirementsGroup.SetActive(false);
			_missionDescriptionLogic.reputationGroup.SetActive(false);
			_missionDescriptionLogic.missionStaffController.gameObject.SetActive(_staffCategoryNeeded.Count > 0);
			_missionDescriptionLogic.missionStaffController.init(_staffCategoryNeeded, _staffStatNeeded, MissionData, null, _hospitalMainViewController, setRewardsAndTimesWithBonuses, _missionStatus.missionState == MissionStates.InList);
			UpdateMissionRequirementStatus();
		}

		/// <summary>
		/// Checks whether the assigned staff meet the energy and skill requirements, and enables
		/// the panel button only when they do; a finished mission counts as meeting them. When
		/// updateDescription is false, only the slider visibility at the end is updated.
		/// </summary>
		public void UpdateMissionRequirementStatus(bool updateDescription = true)
		{
			bool isButtonEnabled = true;
			EventMissionDataEntriesData missionData = _missionStatus.missionData;
			// Always false when MissionData is null, because then no staff can be checked.
			bool hasRequirements = MissionData != null && MissionManager.hasStaffAndEnergy(MissionData.staffIds, missionData.Staff, missionData.Staffenergyrequired, missionData.Staffskillrequired, missionData.Staffskilllevelrequired);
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
					hasRequirements = true;
					_missionDescriptionLogic.roomName.color = _bgColorsConfig.textNormalColor;
					_slider.gameObject.SetActive(currentMissionFinished);
				}
				_missionDescriptionLogic.button.interactable = isButtonEnabled;
				_missionDescriptionLogic.SetMissionRequirementStatus(hasRequirements, departmentFulfilled: true, missionInProgress: false, currentMissionFinished, missionData.Staffenergyrequired, missionData.Staffskillrequired, missionData.Staffskilllevelrequired);
				_missionDescriptionLogic.HandleResearchStartedStatus(missionData);
			}
			// For example, an unfinished mission that lists staff hides the slider. A finished
			// mission, or one with no staff listed, shows the slider unless it is an operation
			// mission.
			bool hasStaffRequirements = !currentMissionFinished && _staffCategoryNeeded.Count > 0;
			_slider.gameObject.SetActive(!hasStaffRequirements && !MissionManager.isOperationMission(_missionStatus.missionData.OBJECTIVEFAMILY));
		}

		/// <summary>
		/// True for CompletedWaitPrize or Killed. False whenever MissionData or _missionStatus is
		/// null.
		/// </summary>
		public bool GetCurrentMissionFinished()
		{
			return MissionData != null && _missionStatus != null && (_missionStatus.missionState == MissionStates.CompletedWaitPrize || _missionStatus.missionState == MissionStates.Killed);
		}

		/// <summary>
		/// Fills the panel's reward slots in order from the parallel type and amount arrays, and
		/// hides slots past the end of the type array. A Staff reward is boosted by the skill
		/// bonus: an amount of 10 with a factor of 0.3 shows 10 + round(3.0) = 13.
		/// </summary>
		protected void updateMissionRewards(string[] missionRewardsType, string[] missionRewardsAmount, ProfileMissionDataBase missionData)
		{
			for (int i = 0; i < _missionDescriptionLogic.missionRewards.Length; i++)
			{
				if (i < missionRewardsType.Length)
				{
					_missionDescriptionLogic.missionRewards[i].gameObject.SetActive(true);
					MissionRewardType missionRewardType = Constants.ParseEnum<MissionRewardType>(missionRewardsType[i]);
					// missionRewardsAmount is indexed with the same i, so it must be at least as
					// long as missionRewardsType.
					string missionReward = missionRewardsAmount[i];
					int rewardAmount = MissionManager.ParseRewardAmount(missionRewardType, missionReward);
					bool canReceiveMoreReputation = false;
					bool showInfinity = false;
					if (missionRewardType == MissionRewardType.Staff)
					{
						rewardAmount += Constants.RoundToClosestInt((float)rewardAmount * missionData.totalStaffSkillBonusFactor);
						_missionDescriptionLogic._staffBoostRewardHandler[0].set(missionData.totalStaffSkillBonusFactor);
					}
					else
					{
						// Reputation rewards are flagged while a campaign effect is active.
						// Consumable campaign and insurance rewards are shown with the infinity
						// marker instead.
						if (missionRewardType == MissionRewardType.Reputation && Singleton<ConsumableManager>.Instance.IsCampaignEffectActive())
						{
							canReceiveMoreReputation = true;
						}
						else if (missionRewardType == MissionRewardType.ConsumableCampaign || missionRewardType == MissionRewardType.ConsumableInsurance)
						{
							showInfinity = true;
						}
					}
					Sprite spriteForRewardType = _rewardsSpriteConfig.GetSpriteForRewardType(missionRewardType, missionReward);
					_missionDescriptionLogic.missionRewards[i].showReward(spriteForRewardType, rewardAmount, showInfinity, canReceiveMoreReputation);
				}
				else
				{
					_missionDescriptionLogic.missionRewards[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Re-renders the rewards and the requirement state. It is the campaign-end handler and the
		/// staff controller's callback, so a campaign ending or a staff change refreshes both.
		/// </summary>
		protected void setRewardsAndTimesWithBonuses()
		{
			updateMissionRewards(_missionStatus.missionData.Missionrewardtype, _missionStatus.missionData.Missionrewardamount, MissionData);
			UpdateMissionRequirementStatus();
		}

		/// <summary>
		/// Starts the click coroutine, then disables the panel button, except for a completed
		/// donation mission.
		/// </summary>
		public override void onDescriptionClick()
		{
			StartCoroutine(OnEventMissionButtonClick(_missionStatus.missionData.Entryid, _callToActionType, MissionData));
			bool interactable = _missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.Donation && _missionStatus.missionState == MissionStates.CompletedWaitPrize;
			_missionDescriptionLogic.button.interactable = interactable;
		}

		public IEnumerator OnEventMissionButtonClick(string entryId, CallToActionType type, ProfileActiveMissionData missionData)
		{
			// The flag is set before any yield, so a second click during the energy wait or the
			// reward animation returns at once.
			if (_ignoreButtonClick)
			{
				yield break;
			}
			_ignoreButtonClick = true;
			// Claim path, in this order: grant the reward, play the reward animation, remove the
			// description, add the event score, claim the pending tier rewards, then go back.
			if (type == CallToActionType.CollectReward)
			{
				MissionStatus ms = Singleton<MissionEventMissionManager>.Instance.MissionStatus[missionData.id];
				Singleton<MissionEventMissionManager>.Instance.giveListMissionReward(missionData);
				_animatingRewards = true;
				yield return StartCoroutine(_missionDescriptionLogic.animateRewards());
				_animatingRewards = false;
				_missionDescriptionLogic.removeDescription();
				Singleton<MissionEventManager>.Instance.AddEventScore(_missionStatus);
				Singleton<MissionEventManager>.Instance.CurrentEvent.ClaimAllPendingRewards();
				_missionSceneController.OnBackTransition();
				// The first-completion popup is shown only when the god box manager allows it.
				// When that popup invokes its callback, the callback clicks the rank container
				// found by tag, if one exists.
				if (!Singleton<GodBoxManager>.Instance.CanExecuteGodBox(GodBoxID.EventFirstMissionComplete, string.Empty))
				{
					yield break;
				}
				Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.EventFirstMissionComplete, string.Empty, delegate
				{
					GameObject rankMainContainer = GameObject.FindWithTag("EventRankMainContainer");
					if (rankMainContainer != null)
					{
						rankMainContainer.GetComponent<SingleTouchButton>().onClick.Invoke();
					}
					return;
				});
				yield break;
			}
			Singleton<AnalyticsManager>.Instance.UiElement("MISS_002");
			// When energy is spent, the staff slots are refreshed and the coroutine waits half a
			// second before running the call to action.
			if (Singleton<MissionEventMissionManager>.Instance.useEnergyForMission(missionData))
			{
				_missionDescriptionLogic.missionStaffController.slotsUpdate();
				yield return new WaitForSeconds(0.5f);
			}
			// The call to action fires only if entryId is present in the manager's status map.
			if (Singleton<MissionEventMissionManager>.Instance.MissionStatus.TryGetValue(entryId, out MissionStatus entryMissionStatus))
			{
				Singleton<MissionEventMissionManager>.Instance.TriggerCallToActionMethod(type, missionData, fromNarrative: false, entryMissionStatus.missionData.Objectiveid);
			}
			_ignoreButtonClick = false;
		}

		/// <summary>
		/// Does work only after Init, and only once _updateTime seconds have built up. The state is
		/// stored in _lastState after it is handled, so the next tick can detect a transition.
		/// </summary>
		private void Update()
		{
			if (_missionStatus != null)
			{
				_timer += Time.deltaTime;
				if (_timer >= _updateTime)
				{
					_timer = 0f;
					MissionStates missionState = _missionStatus.missionState;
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
		}

		/// <summary>
		/// Moves the slider to the manager's current progress for this mission.
		/// </summary>
		private void updateProcessing()
		{
			_slider.value = Singleton<MissionEventMissionManager>.Instance.getProgress(MissionData);
			if (_lastState == MissionStates.InList)
			{
				_inProgress.SetActive(true);
			}
		}

		/// <summary>
		/// Runs only on the tick where the previous state was InList; later ticks see
		/// CompletedWaitPrize and do nothing. Switching _callToActionType here turns the next click
		/// into a reward claim.
		/// </summary>
		private void updateCompleted()
		{
			if (_lastState == MissionStates.InList)
			{
				_slider.value = 1f;
				_callToActionType = CallToActionType.CollectReward;
				_ctaIcon = _callToActionSpriteConfig.GetSprite(_callToActionType);
				_bgColor = _bgColorsConfig.completeBgColor;
				_borderColor = _bgColorsConfig.completeBorderColor;
				_missionDescriptionLogic.background.color = _bgColor;
				_missionDescriptionLogic.rewardBackground.color = _borderColor;
				_missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
				_missionDescriptionLogic.rewardText.color = _bgColor;
				_missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
				_missionDescriptionLogic.buttonText.text = ScriptLocalization.Get("MissionList/Mission_Complete_Button");
				_missionDescriptionLogic.descriptionText.text = addDescritionInfo(Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(_missionStatus.missionData.Successdescription)));
				if (_missionDescriptionLogic.donationContainer != null)
				{
					_missionDescriptionLogic.donationContainer.gameObject.SetActive(false);
				}
				_inProgress.SetActive(false);
			}
		}

		/// <summary>
		/// Formats {0} with the objective amount and {1} with a localized target name. The target
		/// name is a staff category for break-room missions and a department for
		/// cycles-per-department missions; for every other family it is empty.
		/// </summary>
		private string addDescritionInfo(string baseText)
		{
			string targetName = string.Empty;
			if (_missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.StaffInBreakRoom)
			{
				StaffCategory type = Constants.ParseEnum<StaffCategory>(_missionStatus.missionData.Objectiveid);
				targetName = ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(type));
			}
			else if (_missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.CyclesPerDepartment)
			{
				DepartmentType departmentType = Constants.ParseEnum<DepartmentType>(_missionStatus.missionData.Objectiveid);
				targetName = Constants.GetDepartmentLocalizedNameByCategory(departmentType);
			}
			return string.Format(baseText, _missionStatus.missionData.Objectiveamount, targetName);
		}

		/// <summary>
		/// The ConsumableManager instance is null-checked before the campaign-end handler is
		/// removed.
		/// </summary>
		private void OnDestroy()
		{
			if (Singleton<ConsumableManager>.Instance != null)
			{
				Singleton<ConsumableManager>.Instance.campaignEndAction -= setRewardsAndTimesWithBonuses;
			}
		}

		public override void debugFinishMission()
		{
		}
	}
}
