/*
 * Drives one daily-grind mission row in the mission list and the shared description panel it fills
 * when selected. Init reads the mission's config and saved state, looks up the grind room's wait
 * window, and paints the row in one of three looks: still in the list, failed, or completed and
 * waiting for its prize. Each frame, Update counts down the room's deadline. When the deadline
 * passes on a mission that is not awaiting its prize, it marks the mission failed. It then pushes
 * the matching locked status onto the grind room. updateCompleted and updateFail share a layout
 * and restyle both the row and, when it is open, the description panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GrindMissionEntryButtonLogic : MissionEntryButtonBase 
{
    [SerializeField]
    protected Text      _timerText;

    /// <summary>
    /// Sent to the controller when the description button is pressed. Starts as the value from
    /// Init, then becomes CollectReward or CollectFail once the mission ends.
    /// </summary>
    private CallToActionType            _callToActionType;
    private ProfileActiveGrindMissionData _missionData;
    private GrindMissionsDataEntriesData                _missionConfig;
    /// <summary>
    /// State seen on the previous Update; once it is FailedGrind, Update does no more work for this
    /// row.
    /// </summary>
    private MissionStates               _lastState;
    private DateTime                    _missionCanStartUntil;
    private double                      _oldTime;
    private bool                        _grindMissionFail;
    /// <summary>
    /// Localization keys for the text shown in the timer slot in place of a countdown once the
    /// mission has ended.
    /// </summary>
    private const string                c_completedLabelKey = "General/State_Completed";
    private const string                c_failedLabelKey    = "General/State_Failed";

    /// <summary>
    /// Length of the grind room's wait window, taken from the room's MaxTimeWaitMissionStatus. It
    /// stays zero when the mission has no room.
    /// </summary>
    private TimeSpan                    _totalTimeToWaitMission    = TimeSpan.Zero;

    public ProfileActiveGrindMissionData MissionData
    {
        get{return _missionData;}
    }

    public void Init(MissionMainCanvasLogic controller, GrindMissionsDataEntriesData missionConfig, CallToActionType type, int listIdx, ProfileActiveGrindMissionData missionData, MissionDescriptionLogic missionDescriptionLogic, bool isNew = false)
    {
        // With no config the row cannot work, so the button is disabled and nothing else is set
        // up.
        if (missionConfig == null)
        {
            _button.enabled = false;
            return;
        }
        _missionConfig = missionConfig;
        _missionId = missionData.id;

        // A missing room only logs an error. _totalTimeToWaitMission stays zero, and Update also
        // returns early for such a mission.
        if (GrindMissionManager.Instance.RoomByMission.ContainsKey(_missionConfig.Entryid))
        {
            int roomId = GrindMissionManager.Instance.RoomByMission[_missionConfig.Entryid];
            int roomIndex = GrindMissionManager.Instance.GetGrindRoomListPosition(roomId.ToString());
            _totalTimeToWaitMission = TimeSpan.FromSeconds(GrindMissionManager.Instance.GrindRooms[roomIndex].MaxTimeWaitMissionStatus);
        }
        else
        {
            GameLog.LogError("[GrindMissionEntryButtonLogic] Error on Init. Could not find " + _missionConfig.Entryid + " in GrindMissionManager.Instance.MissionByRoom");
        }
        _missionCanStartUntil = GrindMissionManager.Instance.GetMaxTimeByMissionGrind(missionConfig.Entryid);
        _missionDescriptionLogic = missionDescriptionLogic;
        _uiController = controller;
        _descriptionText.text = I2.Loc.ScriptLocalization.Get(missionConfig.Missiontitle);
        _isShowingDescription = false;
        _callToActionType = type;
        _ctaIcon = getCallToActionSprite();
        _missionData = missionData;
        _slider.gameObject.SetActive(false);
        _callToActionIcon.sprite = _ctaIcon;
        _listIdx = listIdx;
        if (missionData.missionState == MissionStates.InList) 
        {
            _bgColor = _uiController.MissionBgColorsConfig.activeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.activeBorderColor;

            _missiontype.gameObject.SetActive(false);
            _newOverlay.SetActive(isNew);
            _staffCategoryNeeded.Clear();
            _staffStatNeeded.Clear();

            // Staff and Staffskillrequired are read as parallel arrays. The first "NONE" in Staff
            // ends the list. A "NONE" skill stores TrainingItemTypes.Max, so both lists keep one
            // entry per staff slot. For example, Staff {A, B, NONE} with skills {X, NONE, ...}
            // gives categories {A, B} and stats {X, Max}.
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
            _selectedGroup.SetActive(false);

            bool isRewardSceneOpen = _missionData.missionState == MissionStates.CompletedWaitPrize;
            _activeButtonSymbol.SetActive(!isRewardSceneOpen);
            _claimButtonSymbol.SetActive(isRewardSceneOpen);

            _inProgress.SetActive(false);
            updateLockedState(false, 0);
            UpdateMissionRequirementStatus(true);
        } 
        else if (missionData.missionState == MissionStates.FailedGrind) 
        {
            _bgColor = _uiController.MissionBgColorsConfig.failGrindBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.failGrindBorderColor;
            updateFail();
        } 
        else if (missionData.missionState == MissionStates.CompletedWaitPrize) 
        {           
            _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;
            updateCompleted();
        }

        // Applied after the state branches, so the colors from whichever branch ran (or from
        // before, for any other state) reach the row.
        _buttonBackground.color = _bgColor;
        _buttonBorder.color = _borderColor;
        _magnifierButton.color = _borderColor;

        // Set to InList whatever the saved state is, so Update runs at least once even for
        // missions that were already failed or completed.
        _lastState = MissionStates.InList;
    }

    private Sprite getCallToActionSprite()
    {
        // Fetches the Grind entry from the shared sprite config and also caches it in _ctaIcon.
        return _ctaIcon = _uiController.CallToActionImageGroup.GetSprite(CallToActionType.Grind);
    }

    public override void OnClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

        // A click only selects the row when its description is not already open; a second click
        // just plays the sound.
        if (!_isShowingDescription)
        {
            hideAllStaffBoosts();
            OnSelect();
        }
    }

    public void GetReward()
    {
        GrindMissionManager.Instance.giveListMissionReward(_missionData);
    }

    public override void OnSelect()
    {
        // Prevents re-selection from rebuilding the panel while it is already showing this row.
        if(_isShowingDescription)
        {
            return;
        }

        base.OnSelect();

        updateLockedState(false, 0);
        setStaticDescriptionState(false);
        setRewardsAndTimesWithBonuses();

        DifficultyDataData diffData = null;
        // When the difficulty is not in the data map, the method stops here. The panel is left
        // with the title, staff and rewards already set, but without the difficulty, button and
        // description text.
        if (!Singleton<DataManager>.Instance.DifficultyDataMap.TryGetValue(_missionConfig.Difficulty, out diffData))
        {
            GameLog.LogError("Couldn't load difficulty data for difficulty: " + _missionConfig.Difficulty);
            return;
        }

        _missionDescriptionLogic.difficultyGroup.SetActive(false);
        _missionDescriptionLogic.timeText.gameObject.SetActive(false);
        _missionDescriptionLogic.grindTimer.SetActive(true);
        _missionDescriptionLogic.difficultyText.text = I2.Loc.ScriptLocalization.Get(diffData.Difficultynamekey);

        // Every difficulty background is hidden first, then shown again if its target list holds
        // this mission's level, so more than one background can end up active.
        foreach (BriefSceneController.DifficultyImage difficultyImage in _missionDescriptionLogic.operationDifficultyBackgrounds)
        {
            difficultyImage.target.gameObject.SetActive(false);
            foreach (int targetDifficulty in difficultyImage.targetDifficulties)
            {
                if(targetDifficulty == diffData.Difficultylevel)
                {
                    difficultyImage.target.gameObject.SetActive(true);
                }
            }
        }

        if (_missionData.missionState == MissionStates.CompletedWaitPrize)
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");
            _missionDescriptionLogic.descriptionText.text = I2.Loc.ScriptLocalization.Get(_missionConfig.Missiondescription);
        }
        else if (_missionData.missionState == MissionStates.FailedGrind) 
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("Claim_Fail_Button");
            updateFail();
        }
        else
        {
            // Start is offered only when the description logic allows the SurgeriesSucceed call to
            // action for this objective; otherwise the button reads Locked.
            if(_missionDescriptionLogic.CanTriggerMissionCallToAction(ObjectiveFamily.SurgeriesSucceed, _missionConfig.Objectiveid))
            {
                _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Start");
            }
            else
            {
                _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Locked");
            }
            _missionDescriptionLogic.descriptionText.text = I2.Loc.ScriptLocalization.Get(_missionConfig.Missiondescription);
        }
    }

    public override void setStaticDescriptionState(bool isMissionLocked)
    { 
        base.setStaticDescriptionState(isMissionLocked);

        _missionDescriptionLogic.titleText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_missionConfig.Missiontitle));
        _missionDescriptionLogic.roomGroup.SetActive(false);
        _missionDescriptionLogic.timeGroup.SetActive(false);
        _missionDescriptionLogic.button.interactable = true;
        _missionDescriptionLogic.requirementsGroup.SetActive(false);
        _missionDescriptionLogic.reputationGroup.SetActive(false);

        bool isRewardSceneOpen = _missionData.missionState == MissionStates.CompletedWaitPrize;
        _missionDescriptionLogic.missionStaffController.gameObject.SetActive( _staffCategoryNeeded.Count > 0 );
        // Passes setRewardsAndTimesWithBonuses as the callback to the staff controller. The final
        // flag is true only while the mission is still in the list.
        _missionDescriptionLogic.missionStaffController.init(this, _missionData, null, _uiController.getHospitalController(), setRewardsAndTimesWithBonuses, _missionData.missionState == MissionStates.InList);

        UpdateMissionRequirementStatus();
    }

    public override void setRewardsAndTimesWithBonuses()
    {
        updateMissionRewards(_missionConfig.Missionrewardtype, _missionConfig.Missionrewardamount, _missionData);
        UpdateMissionRequirementStatus();
    }
    
    public override void onDescriptionClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        StartCoroutine(_uiController.OnGrindMissionButtonClick(_missionConfig, _callToActionType, _listIdx, _missionData));
    }

    /// <summary>
    /// Per-frame countdown. It bails out when there is no config, when the fail flag is set, when
    /// the mission has no grind room, or once _lastState is FailedGrind.
    /// </summary>
    void Update()
    {
        if(_missionConfig == null)
        {
            return;
        }

        if(_grindMissionFail)
        {
            return;
        }   
        int roomId = -1;
        if(!GrindMissionManager.Instance.RoomByMission.TryGetValue(_missionConfig.Entryid, out roomId))
        {
            return;
        }
        if(_lastState != MissionStates.FailedGrind)
        {       
            var maxTimeMission      = GrindMissionManager.Instance.GetMaxTimeByMissionGrind(_missionConfig.Entryid);
            var timeRemaining       = maxTimeMission - TimeManager.Instance.CurrentTime;
            // The displayed value, _totalTimeToWaitMission - timeElapsed, works out to
            // timeRemaining. For example, with a 3600 s window and the deadline 600 s away,
            // timeElapsed is 3000 s and 600 s is shown.
            var timeElapsed         = _totalTimeToWaitMission - timeRemaining;

            if(!_missionDescriptionLogic.timeText.gameObject.activeSelf)
            {
                if(_isShowingDescription)
                {
                    _missionDescriptionLogic.timeText.gameObject.SetActive(true);
                }

                _timerText.gameObject.SetActive(true);
            }

            if(_totalTimeToWaitMission.TotalSeconds - timeElapsed.TotalSeconds > 0)
            {
                Constants.formatTimeAndSetText(_timerText, _totalTimeToWaitMission - timeElapsed, true);

                if(_isShowingDescription)
                {
                    Constants.formatTimeAndSetText(_missionDescriptionLogic.grindText, _totalTimeToWaitMission - timeElapsed, true);
                }
            }
            else if (_missionData.missionState != MissionStates.CompletedWaitPrize)
            {
                if(_isShowingDescription)
                {
                    _missionDescriptionLogic.timeText.gameObject.SetActive(false);
                }
                
                _timerText.gameObject.SetActive(false);
                updateFail();
            }

            var roomIndex = GrindMissionManager.Instance.GetGrindRoomListPosition(roomId.ToString());
            var missionState = _missionData.missionState;
            // For a completed mission, _lastState never becomes FailedGrind. The room status and
            // updateCompleted are therefore applied again on every frame; the failed case runs
            // once and then stops Update.
            switch(missionState)
            {
                case MissionStates.CompletedWaitPrize:
                {
                    // Chang ROOM lock status to Missions finished

                    GrindMissionManager.Instance.GrindRooms[roomIndex].ChangeRoomStatus(DailyGrindRoom.GrindRoomState.LockedCompleted);
                    updateCompleted();
                }break;

                case MissionStates.FailedGrind:
                {   
                    // Chang ROOM lock status to Missions failed
                    GrindMissionManager.Instance.GrindRooms[roomIndex].ChangeRoomStatus(DailyGrindRoom.GrindRoomState.LockedFail);

                }break;
            }
            _lastState = missionState;
        }
    }

    /// <summary>
    /// Restyles the row with the complete colors, switches the call to action to CollectReward, and
    /// shows the claim symbol with the completed label. The description panel is also restyled only
    /// while it is open.
    /// </summary>
    void updateCompleted()
    {
        _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
        _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;

        _buttonBackground.color = _bgColor;
        _buttonBorder.color = _borderColor;
        _magnifierButton.color = _borderColor;

        _newOverlay.SetActive(false);
        _callToActionType = CallToActionType.CollectReward;
        _ctaIcon = getCallToActionSprite();
        _callToActionIcon.sprite = _ctaIcon;

        if (_isShowingDescription) 
        {
            _missionDescriptionLogic.background.color = _bgColor;
            _missionDescriptionLogic.rewardBackground.color = _borderColor;
            _missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
            _missionDescriptionLogic.rewardText.color = _bgColor;

            _missionDescriptionLogic.missionStaffController.gameObject.SetActive(false);            

            _missionDescriptionLogic.grindTimer.SetActive(false);
            _missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");
            _missionDescriptionLogic.descriptionText.text = I2.Loc.ScriptLocalization.Get(_missionConfig.Missiondescription);
            _missionDescriptionLogic.rewardBox.SetActive(true);
        }

        _activeButtonSymbol.SetActive(false);
        _claimButtonSymbol.SetActive(true);

        _timerText.text = I2.Loc.ScriptLocalization.Get(c_completedLabelKey);
        _timerText.gameObject.SetActive(true);
    }

    void updateFail()
    {
        // Writes FailedGrind into the mission data itself, so GetCurrentMissionFinished and the
        // switch in Update see the failure straight away.
        _missionData.missionState = MissionStates.FailedGrind;
        _bgColor = _uiController.MissionBgColorsConfig.failGrindBgColor;
        _borderColor = _uiController.MissionBgColorsConfig.failGrindBorderColor;

        _buttonBackground.color = _bgColor;
        _buttonBorder.color = _borderColor;
        _magnifierButton.color = _borderColor;

        _newOverlay.SetActive(false);
        _callToActionType = CallToActionType.CollectFail;
        _ctaIcon = getCallToActionSprite();
        _callToActionIcon.sprite = _ctaIcon;

        if (_isShowingDescription) 
        {
            _missionDescriptionLogic.background.color = _bgColor;
            _missionDescriptionLogic.rewardBackground.color = _borderColor;
            _missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
            _missionDescriptionLogic.rewardText.color = _bgColor;

            _missionDescriptionLogic.missionStaffController.gameObject.SetActive(false);            

            _missionDescriptionLogic.grindTimer.SetActive(false);
            _missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Failed_Button");
            _missionDescriptionLogic.descriptionText.text = I2.Loc.ScriptLocalization.Get(_missionConfig.Missiondescription);
            // On failure the reward box is hidden and the panel button stays interactable, so the
            // failed mission can still be acted on.
            _missionDescriptionLogic.rewardBox.SetActive(false);
            _missionDescriptionLogic.button.interactable = true;
        }

        _activeButtonSymbol.SetActive(true);
        _claimButtonSymbol.SetActive(false);

        _timerText.text = I2.Loc.ScriptLocalization.Get(c_failedLabelKey);
        _timerText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works out whether the selected staff meet the mission's needs and shows either the
    /// requirement group or the slider on the row.
    /// </summary>
    public void UpdateMissionRequirementStatus(bool updateDescription = true)
    {
        // The panel button is disabled only when the mission is unfinished and hasStaffAndEnergy
        // fails; finished missions count their staff as met.
        bool canCompleteMission = true;
        var missionConfig = _missionConfig;

        bool missionHasStaff = MissionManager.hasStaffAndEnergy(_missionData.staffIds, 
            missionConfig.Staff, 
            missionConfig.Staffenergyrequired, 
            missionConfig.Staffskillrequired, 
            missionConfig.Staffskilllevelrequired);

        bool isMissionFinished = GetCurrentMissionFinished();

        if(updateDescription)
        {
            if(!isMissionFinished)
            {
                if(!missionHasStaff)
                {
                    canCompleteMission = false;
                }
            }
            else
            {
                missionHasStaff = true;    
                _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;
                _slider.gameObject.SetActive(isMissionFinished);
            }

            _missionDescriptionLogic.button.interactable = canCompleteMission;
            _requirementsGroup.Initialize(missionHasStaff, true, false);
            _missionDescriptionLogic.SetMissionRequirementStatus((missionHasStaff ? true : isMissionFinished), true, false,  
                isMissionFinished, missionConfig.Staffenergyrequired, missionConfig.Staffskillrequired, missionConfig.Staffskilllevelrequired);
        }
        // The requirement group shows only for unfinished missions that need staff. For example, a
        // failed mission with two staff slots hides it, and the slider takes its place unless
        // isOperationMission reports SurgeriesSucceed as an operation mission.
        bool showRequirementGroup = !isMissionFinished && _staffCategoryNeeded.Count > 0;

        _requirementsGroup.gameObject.SetActive(showRequirementGroup);
        _slider.gameObject.SetActive(!showRequirementGroup && !MissionManager.isOperationMission(ObjectiveFamily.SurgeriesSucceed));
    }

    public bool GetCurrentMissionFinished()
    {
        // Returns false when there is no mission data. Killed and FailedGrind count as finished
        // alongside CompletedWaitPrize.
        return  _missionData != null && (_missionData.missionState == MissionStates.CompletedWaitPrize ||
                                          _missionData.missionState == MissionStates.Killed           ||
                                          _missionData.missionState == MissionStates.FailedGrind);
    }

    public override void debugFinishMission()
    {

    }
}
