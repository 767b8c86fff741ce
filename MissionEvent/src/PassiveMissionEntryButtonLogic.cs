/*
 * Drives one list entry for a passive mission. Init copies the mission status and profile data,
 * then fills the entry's texts, colours, progress slider and staff requirement lists. Update then
 * polls every _updateTime seconds and, depending on the mission's current state, refreshes the
 * requirement checks, the countdown or the completed look. The per-state refreshes write into the
 * shared MissionDescriptionLogic panel only while _isShowingDescription is true. Update does
 * nothing until Init has stored a status. _lastState keeps the state from the previous poll, so
 * one-time changes run only on the poll right after a transition.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PassiveMissionEntryButtonLogic : MissionEntryButtonBase
{
    private CallToActionType _callToActionType;
    private ProfileProcessingPassiveMissionData _missionData;
    private PassiveMissionStatus _passiveMissionStatus;
    /// <summary>
    /// State seen on the previous Update poll. updateProcessing and updateCompleted compare against
    /// it so that their one-time UI changes run only right after leaving InList or Processing.
    /// </summary>
    private PassiveMissionStates _lastState;
    /// <summary>
    /// Set by checkForLockedState from the player-level check. While true, the requirements group
    /// stays hidden.
    /// </summary>
    private bool _isLocked;
    /// <summary>
    /// Elapsed mission time from the last progress query. RushFillAnimation starts its fill from
    /// this value.
    /// </summary>
    private TimeSpan _lastRecordedTime;

    public ProfileProcessingPassiveMissionData MissionData
    {
        get { return _missionData; }
    }

    /// <summary>
    /// With a null status only the button is disabled and nothing else is stored, so Update returns
    /// early for this entry from then on.
    /// </summary>
    public void Init(MissionMainCanvasLogic controller, PassiveMissionStatus status, CallToActionType type, Sprite callToActionIcon, int listIdx,
		ProfileProcessingPassiveMissionData missionData, MissionDescriptionLogic missionDescriptionLogic, bool isNew = false)
    {
		if(status == null)
		{
            _button.enabled = false;
			return;
		}

		_passiveMissionStatus = status;
		_missionId = status.id;
		_missionDescriptionLogic = missionDescriptionLogic;
        _uiController = controller;
        _descriptionText.text = I2.Loc.ScriptLocalization.Get(_passiveMissionStatus.passiveMissionData.Title);
		
        _isShowingDescription = false;
        _ctaIcon = callToActionIcon;
        _missionData = missionData;
        
        TimeSpan timePassed;
        TimeSpan timeTotal;
        // Gets the elapsed and total duration for this mission's profile data. The elapsed value
        // seeds _lastRecordedTime for a later rush fill.
        Singleton<PassiveMissionManager>.Instance.updatePassiveMissionData( missionData, out timePassed, out timeTotal );
        _lastRecordedTime = timePassed;

        ManageButtonInformation( timePassed, timeTotal );
        _callToActionIcon.sprite = callToActionIcon;
        _listIdx = listIdx;
        _callToActionType = type;
        _newOverlay.SetActive( isNew );

        // Colours are chosen in rising precedence: passive defaults, then episode-piece colours,
        // then the completed colours set further down. A completed episode-piece mission therefore
        // shows the completed look.
        _bgColor = _uiController.MissionBgColorsConfig.pasiveBgColor;
        _borderColor = _uiController.MissionBgColorsConfig.pasiveBorderColor;
        _missiontype.text = I2.Loc.ScriptLocalization.Get("General/Message_Passive");
		if(Singleton<PassiveMissionManager>.Instance.isEpisodePieceMission(_passiveMissionStatus.passiveMissionData))
		{
            _bgColor = _uiController.MissionBgColorsConfig.episodePieceBgColor;
			_borderColor = _uiController.MissionBgColorsConfig.episodePieceBorderColor;
		}
		
		// ManageButtonInformation already ran with the previous _isLocked. The requirement refresh
		// at the end of Init applies the value set here.
		checkForLockedState();
		
		// The two lists are kept parallel. Index i of _staffStatNeeded holds the skill required
		// for the category at index i, or TrainingItemTypes.Max when that slot needs no skill.
		_staffCategoryNeeded.Clear();
        _staffStatNeeded.Clear();
        
		// Staff is read in order up to the first "NONE", so a list of two names followed by "NONE"
		// yields two categories and ignores anything after. Staffskillrequired is read with the
		// same index and must cover every slot that is used.
		for(int i = 0; i < status.passiveMissionData.Staff.Length; i++)
		{
			if(status.passiveMissionData.Staff[i] == "NONE")
			{
                break;
			}

            _staffCategoryNeeded.Add(Constants.ParseEnum<StaffCategory>(status.passiveMissionData.Staff[i]));

            if (status.passiveMissionData.Staffskillrequired[i] != "NONE")
            {
                _staffStatNeeded.Add(Constants.ParseEnum<TrainingItemTypes>(status.passiveMissionData.Staffskillrequired[i]));
            }
            else
            {
                _staffStatNeeded.Add(TrainingItemTypes.Max);
            }
		}
			
		if(_passiveMissionStatus.passiveMissionState == PassiveMissionStates.CompletedWaitPrize)
		{
            _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;
		}
        
        _buttonBackground.color = _bgColor;
        _buttonBorder.color = _borderColor;
        _magnifierButton.color = _borderColor;
        _selectedGroup.SetActive(false);

        // The active and claim symbols exclude each other. The in-progress marker shows only while
        // Processing.
        bool complete = _passiveMissionStatus.passiveMissionState == PassiveMissionStates.CompletedWaitPrize;
        _activeButtonSymbol.SetActive(!complete);
        _claimButtonSymbol.SetActive(complete);
        _inProgress.SetActive(_passiveMissionStatus.passiveMissionState == PassiveMissionStates.Processing);
        // Besides checking requirements, this replaces _passiveMissionStatus with the manager's
        // current entry for this id.
        UpdateMissionRequirementStatus();
    }

    /// <summary>
    /// Moves the slider from the last recorded elapsed time to full over about time seconds. The
    /// value is normalised by the total duration: 30 s recorded of a 60 s mission starts at 0.5 and
    /// rises to 1. When the recorded time already equals the total, the loop is skipped. Either way
    /// the slider ends at 1 and _lastRecordedTime becomes the total, so later calls go straight to
    /// full.
    /// </summary>
    private IEnumerator RushFillAnimation(float time)
    {
        TimeSpan timePassed;
        TimeSpan timeTotal;
        Singleton<PassiveMissionManager>.Instance.updatePassiveMissionData( _missionData, out timePassed, out timeTotal );

        float elapsedTime = 0;
        float startingPoint = (float)_lastRecordedTime.TotalSeconds;
        float newPoint = (float)timeTotal.TotalSeconds;

        while( ( elapsedTime <= time ) && ( _lastRecordedTime != timeTotal ) )
        {
            _slider.value = Mathf.Lerp( startingPoint, newPoint, elapsedTime / time ) / newPoint;
            elapsedTime += Time.deltaTime;

            yield return null;
        }

        _slider.value = 1.0f;
        _lastRecordedTime = timeTotal;
    }

    /// <summary>
    /// Shows the slider only for in-progress or finished missions and sets it to the elapsed
    /// fraction; for example, 90 s of 360 s gives 0.25. The requirements group is hidden while the
    /// mission is in progress or locked.
    /// </summary>
    private void ManageButtonInformation( TimeSpan timePassed, TimeSpan timeTotal )
    {
        bool currentMissionInProgresss = GetCurrentMissionInProgresss();
        bool currentMissionFinished = GetCurrentMissionFinished();
        _slider.gameObject.SetActive( (currentMissionInProgresss || currentMissionFinished) );
        _slider.value = (float)( timePassed.TotalSeconds / timeTotal.TotalSeconds );
        _requirementsGroup.gameObject.SetActive(!currentMissionInProgresss && !_isLocked);
    }
    
    public bool GetCurrentMissionInProgresss()
	{
        return _missionData != null && _passiveMissionStatus != null && _passiveMissionStatus.passiveMissionState == PassiveMissionStates.Processing;
	}
	
	/// <summary>
	/// Killed counts as finished alongside CompletedWaitPrize, so it also keeps the slider visible
	/// and the requirements hidden.
	/// </summary>
	public bool GetCurrentMissionFinished()
    {
		return _missionData != null && _passiveMissionStatus != null && (_passiveMissionStatus.passiveMissionState == PassiveMissionStates.CompletedWaitPrize || _passiveMissionStatus.passiveMissionState == PassiveMissionStates.Killed );
    }
	
	/// <summary>
	/// A locked entry shows the locked text, with the required level put into the localized format,
	/// and hides the slider. An unlocked entry shows the slider only while Processing.
	/// </summary>
	protected override void setLockedInformation(bool isBlocked, int levelRequiredToUnlock = 0)
	{
        _lockedDescriptionContainer.SetActive(isBlocked);
        _slider.gameObject.SetActive(!isBlocked && GetCurrentMissionInProgresss() );

		if(isBlocked)
		{
			_lockedDescriptionTxt.text = string.Format(I2.Loc.ScriptLocalization.Get(c_lockedRequirementDescKey), levelRequiredToUnlock);
		}
	}
	
	/// <summary>
	/// Recomputes _isLocked from the player level and passes it, with the mission's required level,
	/// to the base updateLockedState.
	/// </summary>
	public override void checkForLockedState()
	{
        _isLocked = Singleton<PassiveMissionManager>.Instance.isMissionBlockedByPlayerLevel(_passiveMissionStatus);
        updateLockedState(_isLocked, _passiveMissionStatus.passiveMissionData.Playerlevelrequired);
    }

    /// <summary>
    /// Accumulates frame time and acts at most once per _updateTime seconds. States outside the
    /// three cases, such as Killed, do nothing but are still stored as _lastState.
    /// </summary>
    private void Update()
    {
        if( _passiveMissionStatus == null ) { return; }

        _timer += Time.deltaTime;

        if( _timer >= _updateTime )
        {
            _timer = 0;

            PassiveMissionStates currentState = _passiveMissionStatus.passiveMissionState;
            switch( currentState )
            {
                case PassiveMissionStates.InList:
                    updateBeforeStart();
                    break;

                case PassiveMissionStates.Processing:
                    updateProcessing();
                    break;

                case PassiveMissionStates.CompletedWaitPrize:
                    updateCompleted();
                    break;
            }

            _lastState = currentState;
        }
    }

    /// <summary>
    /// Requirements can change while the mission waits in the list, so they are rechecked on each
    /// poll, but only while the description is open.
    /// </summary>
    private void updateBeforeStart()
    {    
        if( _isShowingDescription )
        {
            UpdateMissionRequirementStatus();
        }
    }

    /// <summary>
    /// Checks whether the mission can start: staff with enough energy and skill, and a free
    /// department of the needed type. It then has the manager check completions and reloads
    /// _passiveMissionStatus from the manager's table by id, so the state read afterwards is the
    /// manager's current one. With updateDescription false, only the entry's requirements group and
    /// slider are refreshed.
    /// </summary>
    public void UpdateMissionRequirementStatus(bool updateDescription = true)
    {              
        bool interactable = true;

        PassiveMissionEntriesData passiveMissionData = _passiveMissionStatus.passiveMissionData;
        
        bool hasStaffEnergyToStart = MissionManager.hasStaffAndEnergy(_missionData.staffIds, passiveMissionData.Staff, passiveMissionData.Staffenergyrequired, passiveMissionData.Staffskillrequired, passiveMissionData.Staffskilllevelrequired);
        bool hasEmptyDeparmentToStart = Singleton<PassiveMissionManager>.Instance.hasEmptyDepartment( _passiveMissionStatus.passiveMissionData );

        Singleton<PassiveMissionManager>.Instance.checkMissionsCompletion();

        _passiveMissionStatus = Singleton<PassiveMissionManager>.Instance.PassiveMissionStatus[_passiveMissionStatus.id];
        bool currentMissionInProgresss = GetCurrentMissionInProgresss();
        bool currentMissionFinished = GetCurrentMissionFinished();

        if (updateDescription)
        {
            bool inList = _passiveMissionStatus.passiveMissionState == PassiveMissionStates.InList;

            // Only a mission still waiting in the list is gated. Missing staff or energy disables
            // the start button. No free department also disables it and paints the room name in
            // the warning colour.
            if( inList && !currentMissionFinished && !currentMissionInProgresss )
            {
                if( !hasStaffEnergyToStart ) { interactable = false; }

                if( hasEmptyDeparmentToStart )
                {
                    _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;
                }
                else
                { 
                    _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textWarningColor;
                    interactable = false;
                }
            }
            else
            {
                // Started or finished missions report both requirements as met, so the panel shows
                // no warnings.
                hasEmptyDeparmentToStart = hasStaffEnergyToStart = true;
                _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;
            }

            _missionDescriptionLogic.button.interactable = interactable;
            _requirementsGroup.Initialize(hasStaffEnergyToStart, hasEmptyDeparmentToStart);

            bool resetOverAllRequiementsMet = currentMissionInProgresss || currentMissionFinished;
            _missionDescriptionLogic.SetMissionRequirementStatus(hasStaffEnergyToStart || resetOverAllRequiementsMet, hasEmptyDeparmentToStart || resetOverAllRequiementsMet, currentMissionInProgresss, currentMissionFinished, passiveMissionData.Staffenergyrequired, passiveMissionData.Staffskillrequired, passiveMissionData.Staffskilllevelrequired);           
        }

        // Reapplied whether or not the description was updated. Unlike ManageButtonInformation,
        // this also hides the requirements group for a finished mission.
        _requirementsGroup.gameObject.SetActive( ( !currentMissionInProgresss && !currentMissionFinished && !_isLocked ) );
        _slider.gameObject.SetActive( currentMissionInProgresss || currentMissionFinished );
    }

    /// <summary>
    /// On the first poll after leaving InList, the in-progress marker is turned on. Every poll
    /// refreshes elapsed time and the slider. With the description open it also shows the remaining
    /// time: 600 s total and 150 s passed shows 450 s left.
    /// </summary>
    private void updateProcessing()
    {
        if(_lastState == PassiveMissionStates.InList)
        {
            _inProgress.SetActive(true);
        }
        
        TimeSpan timePassed;
        TimeSpan timeTotal;
        Singleton<PassiveMissionManager>.Instance.updatePassiveMissionData( _missionData, out timePassed, out timeTotal );
        _lastRecordedTime = timePassed;

        ManageButtonInformation( timePassed, timeTotal );
        
        if( _isShowingDescription )
        {
            TimeSpan timeLeft = timeTotal - timePassed;
            Constants.formatTimeAndSetText( _missionDescriptionLogic.timeText, timeLeft, true );
        }
    }

    /// <summary>
    /// Starts the short rush fill on every poll in this state; after the first run sets
    /// _lastRecordedTime to the total, later runs just pin the slider at full. The completed
    /// colours, claim symbol and claim-state description (if the panel is open) are applied only on
    /// the poll right after Processing.
    /// </summary>
    private void updateCompleted()
    {
        _slider.gameObject.SetActive( true );
        StartCoroutine( RushFillAnimation( 0.15f ) );

        if(_lastState == PassiveMissionStates.Processing)
        {
            _bgColor = _uiController.MissionBgColorsConfig.completeBgColor;
            _borderColor = _uiController.MissionBgColorsConfig.completeBorderColor;
            _buttonBackground.color = _bgColor;
            _buttonBorder.color = _borderColor;
            _magnifierButton.color = _borderColor;

            if(_isShowingDescription)
            {
                _missionDescriptionLogic.background.color = _bgColor;
                _missionDescriptionLogic.rewardBackground.color = _borderColor;
                _missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
                _missionDescriptionLogic.rewardText.color = _bgColor;

                _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");
                _missionDescriptionLogic.timeGroup.SetActive(false);
                _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName( I2.Loc.ScriptLocalization.Get(_passiveMissionStatus.passiveMissionData.Claimdescription) );
                _missionDescriptionLogic.button.interactable = true;
            }

            _activeButtonSymbol.SetActive(false);
            _claimButtonSymbol.SetActive(true);
            _inProgress.SetActive(false);
        }
    }
	
	/// <summary>
	/// If the description is already shown, a click only plays the sound. Otherwise staff boosts
	/// are hidden and the entry is selected.
	/// </summary>
	public override void OnClick()
	{
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		if( !_isShowingDescription )
		{
            hideAllStaffBoosts();
            OnSelect();
		}
	}
	
	/// <summary>
	/// Fills the shared description panel for this mission. The lock result is read once into a
	/// local and used for both the static layout and the button lock, while checkForLockedState
	/// refreshes _isLocked. The button text follows the state: claim for CompletedWaitPrize, rush
	/// for Processing, and start otherwise. In the start case, requirements are rechecked and a
	/// highlight sequence is requested for the mission's entry id.
	/// </summary>
	public override void OnSelect()
	{   
		if( _isShowingDescription  )
		{
			return;
		}

        base.OnSelect();

        bool missionBlockedByPlayerLevel = Singleton<PassiveMissionManager>.Instance.isMissionBlockedByPlayerLevel(_passiveMissionStatus);
        checkForLockedState();
        setStaticDescriptionState(missionBlockedByPlayerLevel);
        setRewardsAndTimesWithBonuses();

        if(_passiveMissionStatus.passiveMissionState == PassiveMissionStates.CompletedWaitPrize)
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Complete_Button");
            _missionDescriptionLogic.timeGroup.SetActive(false);
            _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName( I2.Loc.ScriptLocalization.Get(_passiveMissionStatus.passiveMissionData.Claimdescription) );
        }
        else if(_passiveMissionStatus.passiveMissionState == PassiveMissionStates.Processing)
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Rush"); 
        }
        else
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Start");
            this.updateBeforeStart();

            Singleton<HighlightManager>.Instance.RequestHighlightSequence( _passiveMissionStatus.passiveMissionData.Entryid, 0);
        }

        checkForButtonLockState( missionBlockedByPlayerLevel );
    }

    /// <summary>
    /// The room line joins the department name, the level label and the minimum department level,
    /// in the form "&lt;department&gt; | &lt;label&gt; 3".
    /// </summary>
    public override void setStaticDescriptionState(bool isMissionLocked)
    {
        base.setStaticDescriptionState(isMissionLocked);

        _missionDescriptionLogic.titleText.text = I2.Loc.ScriptLocalization.Get(_passiveMissionStatus.passiveMissionData.Title);
        _missionDescriptionLogic.descriptionText.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_passiveMissionStatus.passiveMissionData.Description));
        _missionDescriptionLogic.roomGroup.SetActive(true);
        _missionDescriptionLogic.roomName.text = Constants.GetDepartmentLocalizedNameByCategory(_passiveMissionStatus.passiveMissionData.DEPARTMENTTYPE) + " | " +
                                                 I2.Loc.ScriptLocalization.Get("MissionList/Mission_Room_Level") + " " + _passiveMissionStatus.passiveMissionData.Mindepartmentlevel.ToString();
        _missionDescriptionLogic.timeGroup.SetActive(true);

        // The staff controller is shown only when the mission needs staff. It receives
        // setRewardsAndTimesWithBonuses as a callback, plus whether the mission is still InList.
        _missionDescriptionLogic.missionStaffController.gameObject.SetActive(_staffCategoryNeeded.Count > 0);
        _missionDescriptionLogic.missionStaffController.init(this, _missionData, _passiveMissionStatus, _uiController.getHospitalController(), setRewardsAndTimesWithBonuses, (_passiveMissionStatus.passiveMissionState == PassiveMissionStates.InList));

        _missionDescriptionLogic.roomName.color = _uiController.MissionBgColorsConfig.textNormalColor;
        UpdateMissionRequirementStatus();
        _missionDescriptionLogic.requirementsGroup.SetActive( true );
        _missionDescriptionLogic.reputationGroup.SetActive( false );
        _missionDescriptionLogic.difficultyGroup.SetActive( false );

        // A locked mission hides the room, time, staff and requirements groups, overriding the
        // settings made above.
        if( isMissionLocked )
        {
            _missionDescriptionLogic.roomGroup.SetActive(false);
            _missionDescriptionLogic.timeGroup.SetActive(false);            
            _missionDescriptionLogic.missionStaffController.gameObject.SetActive(false);
            _missionDescriptionLogic.requirementsGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Hands the panel's button press to the canvas controller's coroutine. For a running mission
    /// it then relabels the button as rush and deactivates staff collisions. The button is disabled
    /// when the status has start narratives.
    /// </summary>
    public override void onDescriptionClick()
	{
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        StartCoroutine(_uiController.OnPassiveMissionButtonClick(_missionData, _listIdx, _missionDescriptionLogic));

        if(_passiveMissionStatus.passiveMissionState == PassiveMissionStates.Processing)
        {
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get("General/Message_Rush"); 

            _missionDescriptionLogic.missionStaffController.deactiveCollisions();
            
            if( _passiveMissionStatus.startNarratives != null )
            {
                _missionDescriptionLogic.button.interactable = false;
            }
        }

        // Setting _timer to _updateTime makes this Update call poll at once instead of waiting for
        // the next interval.
        _timer = _updateTime;
        this.Update();
	}
    
    /// <summary>
    /// Applies the staff empathy bonus to the time handler, then refreshes rewards, remaining time
    /// and requirements. OverrideButtonsConfigurationForFTUE runs last, after the requirement check
    /// has set the button's interactable state.
    /// </summary>
    public override void setRewardsAndTimesWithBonuses()
    {       
        _missionDescriptionLogic._staffBoostTimeHandler.set( _missionData.totalEmpathySkillBonusFactor );
        updateMissionRewards( _passiveMissionStatus.passiveMissionData.Rewardstype, _passiveMissionStatus.passiveMissionData.Rewardsamount, _missionData );
        updateMissionTimes();

        UpdateMissionRequirementStatus();

        _missionDescriptionLogic.OverrideButtonsConfigurationForFTUE();
    }

    /// <summary>
    /// Shows total minus elapsed as the time left; for example, 3600 s total with 0 s passed shows
    /// one hour.
    /// </summary>
    private void updateMissionTimes()
    {
        TimeSpan timePassed;
        TimeSpan timeTotal;
        Singleton<PassiveMissionManager>.Instance.updatePassiveMissionData( _missionData, out timePassed, out timeTotal );

        TimeSpan timeLeft = timeTotal - timePassed;
        Constants.formatTimeAndSetText( _missionDescriptionLogic.timeText, timeLeft, false );
    }

    /// <summary>
    /// Episode-piece missions are forced to the end of the list. An entry without a status never
    /// is.
    /// </summary>
    public override bool mustForceToLastPosInList()
    {
        if( _passiveMissionStatus == null ) { return false; }
        return Singleton<PassiveMissionManager>.Instance.isEpisodePieceMission(_passiveMissionStatus.passiveMissionData);
    }
    
    public override void debugFinishMission()
    {
    }
}
