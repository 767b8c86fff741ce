/*
 * Runs a list row for an active mission. Init binds the row to its MissionStatus and profile data,
 * then sets colors and the type label from the objective family, episode-piece flag and
 * completion. It also builds the staff requirement lists and applies the lock state and
 * requirement widgets. Selecting the row fills the shared description panel with the header,
 * bonus-adjusted rewards, difficulty backgrounds for operations, a button label chosen by state
 * and family, and the donation container. Update polls twice a second, moving the slider while the
 * mission is listed and restyling the row and open panel when it sees the change from InList to
 * CompletedWaitPrize.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class MissionEntryButtonLogic : MissionEntryButtonBase
{
    /// <summary>
    /// Set by Init, changed to CollectReward on completion; it selects the call-to-action sprite
    /// and is passed to the controller on click.
    /// </summary>
    private CallToActionType _callToActionType;

    private ProfileActiveMissionData _missionData;

    private MissionStatus _missionStatus;

    /// <summary>
    /// State seen at the previous poll; it holds the enum's default value until the first poll.
    /// </summary>
    private MissionStates _lastState;

    public ProfileActiveMissionData MissionData
    {
        get
        {
            return _missionData;
        }
    }
    
    /// <summary>
    /// With a null status only the button is disabled and nothing else is bound. Update and
    /// mustForceToLastPosInList check for this, but the other methods expect a bound status.
    /// </summary>
    public void Init(MissionMainCanvasLogic controller, MissionStatus status, CallToActionType type, int listIdx, ProfileActiveMissionData missionData, MissionDescriptionLogic missionDescriptionLogic, bool isNew = false)
    {
        if (status == null)
        {
            _button.enabled = false;
            return;
        }

        _missionStatus = status;
        _missionId = status.id;

        _missionDescriptionLogic = missionDescriptionLogic;

        // Description and controller initialization
        _uiController = controller;
        _descriptionText.text = I2.Loc.ScriptLocalization.Get(_missionStatus.missionData.Missiontitle);
        _isShowingDescription = false;

        // Slider initialization
        _callToActionType = type;
        // Needs _uiController and _missionStatus, which are set above, and fills _ctaIcon, which
        // is assigned to the row icon below.
        setCallToActionIcon();
        _missionData = missionData;
        _slider.value = Singleton<MissionManager>.Instance.getProgress(missionData);
        _callToActionIcon.sprite = _ctaIcon;

        // Set Reorder state for list
        _listIdx = listIdx;

        _newOverlay.SetActive(isNew);

        // Operations use the active palette and label, research and all other families share the
        // objective palette, and each has its own label.
        if (MissionManager.isOperationMission(_missionStatus.missionData.OBJECTIVEFAMILY))
        {
            _bgColor = _uiController.MissionBgColorsConfig.activeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.activeBorderColor;
            _missiontype.text = I2.Loc.ScriptLocalization.Get("General/Message_Active");
        }
        else if (MissionManager.isResearchMission(_missionStatus.missionData.OBJECTIVEFAMILY))
        {
            _bgColor = _uiController.MissionBgColorsConfig.objectiveBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.objectiveBorderColor;
            _missiontype.text = I2.Loc.ScriptLocalization.Get("General/Message_Research");
        }
        else
        {
            _bgColor = _uiController.MissionBgColorsConfig.objectiveBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.objectiveBorderColor;
            _missiontype.text = I2.Loc.ScriptLocalization.Get("General/Message_Objective");
        }

        // Episode pieces replace the colors but keep the family label.
        if (Singleton<MissionManager>.Instance.isEpisodePieceMission(_missionStatus.missionData))
        {
            _bgColor = _uiController.MissionBgColorsConfig.episodePieceBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.episodePieceBorderColor;
        }

        // Reads staff slots until the first "NONE". For Staff = [A, B, NONE] and
        // Staffskillrequired = [X, NONE, ...], categories become [A, B] and stats become [X, Max],
        // with Max meaning no skill is required.
        _staffCategoryNeeded.Clear();
        _staffStatNeeded.Clear();
        for (int i = 0; i < status.missionData.Staff.Length; i++)
        {
            if (status.missionData.Staff[i] == "NONE")
            {
                break;
            }
            else
            {
                _staffCategoryNeeded.Add(Constants.ParseEnum<StaffCategory>(status.missionData.Staff[i]));
                if (status.missionData.Staffskillrequired[i] != "NONE")
                {
                    _staffStatNeeded.Add(Constants.ParseEnum<TrainingItemTypes>(status.missionData.Staffskillrequired[i]));
                }
                else
                {
                    _staffStatNeeded.Add(TrainingItemTypes.Max);
                }
            }
        }

        // Completion colors are applied last, so they override the family and episode-piece
        // palettes.
        if (_missionStatus.missionState == MissionStates.CompletedWaitPrize)
        {
            _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;            
        }

        // Sets _isLockedByLevel, which UpdateMissionRequirementStatus reads below, so this order
        // is needed.
        checkForLockedState();

        _buttonBackground.color = _bgColor;
        _buttonBorder.color = _borderColor;
        _magnifierButton.color = _borderColor;

        _selectedGroup.SetActive(false);

        bool isComplete = _missionStatus.missionState == MissionStates.CompletedWaitPrize;
        _activeButtonSymbol.SetActive(!isComplete);
        _claimButtonSymbol.SetActive(isComplete);
        _inProgress.SetActive(false);

        UpdateMissionRequirementStatus();
    }

    public override void checkForLockedState()
    {
        updateLockedState(Singleton<MissionManager>.Instance.isMissionBlockedByPlayerLevel(_missionStatus), _missionStatus.missionData.Playerlevelrequired);
    }

    /// <summary>
    /// A level-locked mission always gets the locked image, whatever its call-to-action type.
    /// </summary>
    private void setCallToActionIcon()
    {
        _ctaIcon = _uiController.CallToActionImageGroup.GetSprite(_callToActionType);

        if (Singleton<MissionManager>.Instance.isMissionBlockedByPlayerLevel(_missionStatus))
        {
            _ctaIcon = _uiController.MissionLockedImage;
        }
    }

    /// <summary>
    /// Plays the click sound on every click, but clears stale boost displays and selects only when
    /// the panel is not already showing this row.
    /// </summary>
    public override void OnClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(global::AudioEventsType.ButtonSelectHospital);

        if (!_isShowingDescription)
        {
            hideAllStaffBoosts();
            OnSelect();            
        }
    }

    /// <summary>
    /// Order: base.OnSelect activates and binds the panel and subscribes, then the lock state,
    /// header and rewards are applied before the labels. If the difficulty lookup fails, it returns
    /// before the button label, description, donation container and lock check are written.
    /// </summary>
    public override void OnSelect()
    {
        // Set button on description, bail if already showing description
        if (_isShowingDescription)
        {
            return;
        }

        base.OnSelect();

        bool isBlocked = Singleton<MissionManager>.Instance.isMissionBlockedByPlayerLevel(_missionStatus);
        checkForLockedState();
        
        // Score and img seetup
        setStaticDescriptionState(isBlocked);
        setRewardsAndTimesWithBonuses();

        DifficultyDataData difficultyData = null;
        if (!Singleton<DataManager>.Instance.DifficultyDataMap.TryGetValue(_missionStatus.missionData.Difficulty, out difficultyData))
        {
            GameLog.LogError("Couldn't load difficulty data for difficulty: " + _missionStatus.missionData.Difficulty);
            return;
        }

        if (MissionManager.isOperationMission(_missionStatus.missionData.OBJECTIVEFAMILY))
        {
            _missionDescriptionLogic.difficultyGroup.SetActive(true);
            _missionDescriptionLogic.difficultyText.text = I2.Loc.ScriptLocalization.Get(difficultyData.Difficultynamekey);

            // Each background is shown when any of its target difficulties equals this mission's
            // level, so several can be active at once.
            for (int i = 0; i < _missionDescriptionLogic.operationDifficultyBackgrounds.Length; i++)
            {
                var element = _missionDescriptionLogic.operationDifficultyBackgrounds[i];
                element.target.gameObject.SetActive(false);

                for (int j = 0; j < element.targetDifficulties.Length; j++)
                {
                    if(element.targetDifficulties[j] == difficultyData.Difficultylevel)
                    {
                        element.target.gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            _missionDescriptionLogic.difficultyGroup.SetActive(false);
            for (int i = 0; i < _missionDescriptionLogic.operationDifficultyBackgrounds.Length; i++)
            {
                var element = _missionDescriptionLogic.operationDifficultyBackgrounds[i];
                element.target.gameObject.SetActive(false);
            }
        }

        // Handles the case when is on Completed and the player selects it
        if (_missionStatus.missionState == MissionStates.CompletedWaitPrize)
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");

            _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_missionStatus.missionData.Successdescription));
        }
        else
        {
            // For department missions the objective id is parsed as a department type. An
            // in-progress label is shown when a department of that type is in construction or the
            // narrative was shown; otherwise Start or Locked is shown, depending on whether the
            // panel can trigger the call to action.
            if (_missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.Departments)
            {

                DepartmentType type = Constants.ParseEnum<DepartmentType>(_missionStatus.missionData.Objectiveid);

                DepartmentObjectLogic dept = _uiController.getHospitalController().GridLogic.GetFirstDepartmentOfTypeInConstruction(type);

                if (dept != null || _missionStatus.hasShowNarrative)
                {
                    _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/message_start_in_progress");
                    Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);
                }
                else
                {
                    if (_missionDescriptionLogic.CanTriggerMissionCallToAction(_missionStatus.missionData.OBJECTIVEFAMILY, _missionStatus.missionData.Objectiveid))
                    {
                        _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Start");
                    }
                    else
                    {
                        _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Locked");
                    }

                    Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);
                }
            }
            else
            {
                Singleton<HighlightManager>.Instance.RequestHighlightSequence(_missionStatus.id, 0);

                // For the two surgery families, a shown narrative does not force the in-progress
                // label; they always go through the Start or Locked check.
                if (_missionStatus.hasShowNarrative && _missionStatus.missionData.OBJECTIVEFAMILY != ObjectiveFamily.Surgeries &&
                _missionStatus.missionData.OBJECTIVEFAMILY != ObjectiveFamily.SurgeriesNotGrind )
                {
                    _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/message_start_in_progress");
                }
                else
                {
                    if (_missionDescriptionLogic.CanTriggerMissionCallToAction(_missionStatus.missionData.OBJECTIVEFAMILY, _missionStatus.missionData.Objectiveid))
                    {
                        _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Start");                        
                    }
                    else
                    {
                        _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Locked");
                    }
                }
            }

            _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_missionStatus.missionData.Missiondescription));
        }

        // The donation container is shown only for unfinished donation missions; it gets the
        // objective id as the donation type and the objective amount.
        bool isDonation = _missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.Donation && _missionStatus.missionState != MissionStates.CompletedWaitPrize;
        _missionDescriptionLogic.donationContainer.gameObject.SetActive(isDonation);
        if (isDonation)
        {
            _missionDescriptionLogic.donationContainer.init(_missionDescriptionLogic, _uiController.MissionBgColorsConfig, Constants.ParseEnum<DonationTypes>(_missionStatus.missionData.Objectiveid), _missionStatus.missionData.Objectiveamount);
        }

        // Runs last so that, for a level-locked mission, the locked label and the disabled button
        // replace what the steps above set.
        checkForButtonLockState(isBlocked);
    }

    /// <summary>
    /// Resets the header groups and makes the button interactable as a baseline that later lock
    /// checks can override. The staff controller gets setRewardsAndTimesWithBonuses as a callback
    /// and a flag that is true only while the mission is InList.
    /// </summary>
    public override void setStaticDescriptionState(bool isMissionLocked)
    {
        base.setStaticDescriptionState(isMissionLocked);

        _missionDescriptionLogic.titleText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_missionStatus.missionData.Missiontitle));

        //Header
        _missionDescriptionLogic.roomGroup.SetActive(false);
        _missionDescriptionLogic.timeGroup.SetActive(false);
        _missionDescriptionLogic.button.interactable = true;
        _missionDescriptionLogic.requirementsGroup.SetActive(false);
        _missionDescriptionLogic.reputationGroup.SetActive(false);
    
        // The staff controller is shown only when staff is needed and the mission is not
        // level-locked.
        _missionDescriptionLogic.missionStaffController.gameObject.SetActive(_staffCategoryNeeded.Count > 0 && !_isLockedByLevel);
        _missionDescriptionLogic.missionStaffController.init(this, _missionData, null, _uiController.getHospitalController(), setRewardsAndTimesWithBonuses, _missionStatus.missionState == MissionStates.InList);

        UpdateMissionRequirementStatus();
    }

    /// <summary>
    /// Recomputes rewards with the current staff bonus factor, then refreshes the requirement
    /// widgets and the panel button.
    /// </summary>
    public override void setRewardsAndTimesWithBonuses()
    {
        updateMissionRewards(_missionStatus.missionData.Missionrewardtype, _missionStatus.missionData.Missionrewardamount, _missionData);

        UpdateMissionRequirementStatus(true);
    }

    /// <summary>
    /// Hands the click to the controller's coroutine, then disables the panel button except for a
    /// completed donation mission.
    /// </summary>
    public override void onDescriptionClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(global::AudioEventsType.ButtonSelectHospital);

        StartCoroutine(_uiController.OnMissionButtonClick(_missionStatus.missionData.Entryid, _callToActionType, _listIdx, _missionData));

        bool allowCtaClick = _missionStatus.missionData.OBJECTIVEFAMILY == ObjectiveFamily.Donation &&
                          _missionStatus.missionState == MissionStates.CompletedWaitPrize ? true : false;

        _missionDescriptionLogic.button.interactable = allowCtaClick;
    }

    /// <summary>
    /// Throttled poll: with 0.2-second frames the timer reaches 0.6 on the third frame, runs the
    /// state handler and resets to 0, dropping the extra 0.1.
    /// </summary>
    private void Update()
    {
        if (_missionStatus == null)
        {
            return;
        }       

        _timer += Time.deltaTime;

        if (_timer >= _updateTime)
        {
            _timer = 0;

            MissionStates state = _missionStatus.missionState;
            switch (state)
            {
                case MissionStates.InList:
                    {
                        updateProcessing();
                        break;
                    }
                case MissionStates.CompletedWaitPrize:
                    {
                        updateCompleted();
                        break;
                    }
            }

            // Stored after handling, so updateCompleted compares against the state from the
            // previous poll.
            _lastState = state;
        }
    }

    private void updateProcessing()
    {
        _slider.value = Singleton<MissionManager>.Instance.getProgress(_missionData);
    }

    /// <summary>
    /// Acts only on the first poll after a change from InList to CompletedWaitPrize; a row that was
    /// already completed at Init keeps its Init styling, and later polls find _lastState already
    /// completed.
    /// </summary>
    private void updateCompleted()
    {
        if (_lastState == MissionStates.InList)
        {
            _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;

            _buttonBackground.color = _bgColor;
            _buttonBorder.color = _borderColor;
            _magnifierButton.color = _borderColor;

            _slider.value = 1;

            _callToActionType = CallToActionType.CollectReward;
            setCallToActionIcon();
            _callToActionIcon.sprite = _ctaIcon;

            // Repeats the base panel palette and the completed label and text, but only while the
            // panel shows this row.
            if (_isShowingDescription)
            {
                _missionDescriptionLogic.background.color = _bgColor;
                _missionDescriptionLogic.rewardBackground.color = _borderColor;
                _missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
                _missionDescriptionLogic.rewardText.color = _bgColor;
                _missionDescriptionLogic.titleIcon.sprite = _ctaIcon;

                _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");

                _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_missionStatus.missionData.Successdescription));
            }

            //Update button's graphics
            _activeButtonSymbol.SetActive(false);
            _claimButtonSymbol.SetActive(true);
        }
    }

    /// <summary>
    /// Episode-piece missions are kept at the end of the list; an unbound row returns false.
    /// </summary>
    public override bool mustForceToLastPosInList()
    {
        if(_missionStatus == null)
        {
            return false;
        }

        return Singleton<MissionManager>.Instance.isEpisodePieceMission(_missionStatus.missionData);
    }

    /// <summary>
    /// Checks the assigned staff ids against the required staff, energy and skill levels. An
    /// unfinished mission without requirements disables the panel button, and a finished one counts
    /// as meeting them.
    /// </summary>
    public void UpdateMissionRequirementStatus(bool updateDescription = true)
    {
        bool isButtonEnabled = true;

        MissionDataEntriesData missionData = _missionStatus.missionData;
        bool hasRequirements = MissionManager.hasStaffAndEnergy(_missionData.staffIds, missionData.Staff, missionData.Staffenergyrequired, missionData.Staffskillrequired, missionData.Staffskilllevelrequired);
        bool isMissionFinished = GetCurrentMissionFinished();

        if (updateDescription)
        {            
            if (!isMissionFinished)
            {
                if (!hasRequirements)
                {
                    isButtonEnabled = false;
                }
            }
            else
            {
                hasRequirements = true;
                _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;

                _slider.gameObject.SetActive(isMissionFinished);
            }

            _missionDescriptionLogic.button.interactable = isButtonEnabled;

            _requirementsGroup.Initialize(hasRequirements, true, false);

            // The first argument works out to hasRequirements, which is already forced to true for
            // finished missions.
            _missionDescriptionLogic.SetMissionRequirementStatus(hasRequirements ? hasRequirements : isMissionFinished, true, false, isMissionFinished, missionData.Staffenergyrequired, missionData.Staffskillrequired, missionData.Staffskilllevelrequired);

            _missionDescriptionLogic.HandleResearchStartedStatus(missionData);
        }

        // These last two SetActive calls run on every path and override the slider change above:
        // the requirements group is shown only for unfinished, unlocked missions that need staff,
        // and the slider only for unlocked, non-operation missions without staff requirements.
        bool hasStaffRequirements = !isMissionFinished && _staffCategoryNeeded.Count > 0;

        _requirementsGroup.gameObject.SetActive(_isLockedByLevel ? false : hasStaffRequirements);
        _slider.gameObject.SetActive(_isLockedByLevel ? false : !hasStaffRequirements && !MissionManager.isOperationMission(_missionStatus.missionData.OBJECTIVEFAMILY));
    }

    /// <summary>
    /// Finished means CompletedWaitPrize or Killed; it is false when either data object is null.
    /// </summary>
    public bool GetCurrentMissionFinished()
    {
        return _missionData != null && _missionStatus != null && (_missionStatus.missionState == MissionStates.CompletedWaitPrize || _missionStatus.missionState == MissionStates.Killed);
    }

    /// <summary>
    /// Empty override, so this row does not write the base log line.
    /// </summary>
    public override void debugFinishMission()
    {
    }
}
