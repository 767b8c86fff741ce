/*
 * Drives the mission menu canvas. It fills fixed pools of entry buttons from four mission
 * managers: main and passive missions on the season tab, secondary and grind missions on the tasks
 * tab. It also shows the season and episode header, and routes button clicks into claim, start,
 * rush or call-to-action flows. Init must run first: it snapshots list sizes, lets the managers
 * activate and complete missions, picks a tab, selects an entry after a delay and starts a
 * once-per-second poll that rebuilds the lists when a manager's list grows. The _old* counts
 * decide which button indices animate in as new, the _current* counts are what the poll compares
 * against, and _ignoreDescriptionButton drops a click that arrives while another is still being
 * handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Serialized references are assigned in the Unity inspector; nothing in this class creates them.
/// </summary>
public class MissionMainCanvasLogic : MonoBehaviour
{
	[SerializeField]
    private Animator MissionMainCanvasAnimator;

	[SerializeField]
	private ScrollRect _missionMainCanvasScroll;
	[SerializeField]
	private RectTransform _missionMainCanvasScrollTransform;

	[SerializeField]
	private RectTransform _missionMainCanvasViewportTransform;

	[TooltipAttribute("Image order as CallToActionType enum.")]
	public MissionCallToActionSpriteConfig CallToActionImageGroup;

	[SerializeField]
	[TooltipAttribute("Sprites config for Mission Rewards")]
	private MissionRewardSpriteConfig _rewardsSpriteConfig;

	/// <summary>
	/// Fixed pool of main-mission buttons. Button i is bound to list entry i, so at most this many
	/// main missions are shown, and the active buttons always form a prefix of the pool.
	/// selectMission and selectMissionById rely on that prefix when they stop at the first inactive
	/// button.
	/// </summary>
	[SerializeField]
	private List<MissionEntryButtonLogic> _buttonLogicList = new List<MissionEntryButtonLogic>();

    /// <summary>
    /// Pool for passive missions, filled and used the same way as the main pool; shares the season
    /// tab with it.
    /// </summary>
    [SerializeField]
    private List<PassiveMissionEntryButtonLogic> _buttonPassiveLogicList = new List<PassiveMissionEntryButtonLogic>();

    /// <summary>
    /// Pool for secondary missions on the tasks tab; the season handler hides all of these.
    /// </summary>
    [SerializeField]
    private List<SecondaryMissionEntryButtonLogic> _buttonSecondaryLogicList = new List<SecondaryMissionEntryButtonLogic>();
	/// <summary>
	/// Pool for grind missions on the tasks tab, bound to GrindMissionManager.InListAllMissions.
	/// </summary>
	[SerializeField]
	private List<GrindMissionEntryButtonLogic> _buttonGrindLogicList = new List<GrindMissionEntryButtonLogic>();

	[SerializeField] private MissionDescriptionLogic _missionDescriptionLogic;

	/// <summary>
	/// Shown instead of the Manage sprite on passive entries that the player's level blocks; also
	/// exposed through MissionLockedImage.
	/// </summary>
	[SerializeField]
	private Sprite _missionLockedImage = new Sprite();

	/// <summary>
	/// Seconds waited by selectMission and selectFirstMission before an entry is picked after Init.
	/// </summary>
	[SerializeField]
	private float _waitTimeForShowingMission = 0.5f;

	/// <summary>
	/// Seconds waited after onPostLoadingScene before a pending episode-complete effect plays.
	/// </summary>
	[SerializeField]
	private float _waitTimeForMenuIntro = 0.4f;

    /// <summary>
    /// Duration of the tween that fills the season progress bar to 1 when an episode has changed.
    /// </summary>
    [SerializeField]
    private float _seasonProgressBarFillTime = 0.5f;

    /// <summary>
    /// List sizes captured in Init before the managers' activation checks. A button whose index is
    /// at or above its snapshot animates in as new, and each claim below the snapshot lowers it by
    /// one.
    /// </summary>
    private int _oldMissionsInList;
    private int _oldPassiveMissionsInList;
    private int _oldSecondaryMissionsInList;
    /// <summary>
    /// Not set in Init, so it keeps its default of 0; a list index is never below 0, so no claim
    /// lowers it and every grind index is treated as new.
    /// </summary>
    private int _oldGrindMissionsInList;
    /// <summary>
    /// Sizes last rendered by the updateList methods; newListMissionsUpdate compares the managers'
    /// lists against these to detect growth.
    /// </summary>
    private int _currentMissionsInList;
    private int _currentPassiveMissionsInList;
    private int _currentSecondaryMissionsInList;
    private int _currentGrindMissionsInAllList;

    private MissionMainSceneModel _missionModel;
	/// <summary>
	/// True while a claim coroutine awaits animateRewards; the poll skips season-tab rebuilds
	/// meanwhile.
	/// </summary>
	private bool _animatingRewards;

	private MissionMainSceneController _missionController;

	[HeaderAttribute("Mission Seasons Settings")]
	[SerializeField]
	private GameObject _seasonDataContainer;

	[SerializeField]
	private GameObject _comingSoonDataContainer;

	[SerializeField]
	private Text _seasonTabTitle;

	[SerializeField]
	private Text _seasonTitle;

	[SerializeField]
	private Text _episodeTitle;

	[SerializeField]
	private Image _seasonBanner;

	[SerializeField]
	private Slider _seasonProgressBar;

    [SerializeField]
    private Image _seasonBackground;

    [SerializeField]
    private GameObject _episodeCompletedParticles;

	[SerializeField]
	private GameObject _seasonMissionsNumberContainer;

	[SerializeField]
	private Text _seasonMissionsNumberText;

	[SerializeField]
	private GameObject _tasksMissionsNumberContainer;

	[SerializeField]
	private Text _tasksMissionsNumberText;

	[SerializeField]
	private Toggle _seasonToggle;

	[SerializeField]
	private Toggle _tasksToggle;

	/// <summary>
	/// Applied to the scroll rect's sizeDelta by the tab handlers, one size per tab; the viewport
	/// sizes below are applied the same way.
	/// </summary>
	[SerializeField]
	private Vector2 _seasonScrollSize;
	[SerializeField]
	private Vector2 _tasksScrollSize;

	[SerializeField]
	private Vector2 _seasonViewportSize;
	[SerializeField]
	private Vector2 _tasksViewportSize;

	/*
		RushPassiveMissionPopUp
	*/
	[HeaderAttribute("Rush PopUp Settings")]
	[TermsPopup]
	[SerializeField] private string _rushPassiveTitle;
	[TermsPopup]
	[SerializeField] private string _rushPassiveDesc;
	[TermsPopup]
	[SerializeField] private string _rushPassiveDecline;

	/// <summary>
	/// Joins the localized episode title and the total episode count, for example "&lt;title&gt; /
	/// 10".
	/// </summary>
	private const string c_episodeSeparator = " / ";

	public void Init(MissionMainSceneController controller, MissionMainSceneModel missionModel)
    {
	    _missionController = controller;
	    
	    _missionModel = missionModel;

	    // Taken before the activation checks below, so missions those checks add land at indices
	    // at or beyond the snapshot and animate in. Example: 3 listed, one more activated gives 4,
	    // and only button index 3 animates.
	    _oldMissionsInList = MissionManager.Instance.InListMissions.Count;
        _oldPassiveMissionsInList = PassiveMissionManager.Instance.InListMissions.Count;
	    _oldSecondaryMissionsInList = SecondaryMissionManager.Instance.InListMissions.Count;

	    MissionManager.Instance.checkListedForActivation(true);
	    MissionManager.Instance.checkMissionsCompletion(false);
        PassiveMissionManager.Instance.checkForActivation();
	    SecondaryMissionManager.Instance.checkNewMissionsActivation();
	    SecondaryMissionManager.Instance.checkMissionsCompletion();
        GrindMissionManager.Instance.checkMissionsCompletion();
		
	    // Passing true keeps the bar at the previous episode's progress when an episode change is
	    // pending, leaving the fill effect to waitForIntroAnimation.
	    updateSeasonEpisodeConfiguration(true);

		// Runs after the completion checks so the tab choice sees the updated list counts.
		initMissionTabs();

        // A value of 1 scrolls the list to its top.
        _missionMainCanvasScroll.verticalNormalizedPosition = 1;
        MissionMainCanvasAnimator.enabled = true;
	    _animatingRewards = false;

		// Updates the tab badges and moves force-last buttons to the end of their sibling order.
		SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());

		// A forced selection only applies on the season tab; when it picks an entry, the usual
		// delayed selection is skipped.
		bool stopDefaultSelection = false;
		if(isOnSeasonTab())
			stopDefaultSelection = checkForForcedMissionSelection();

		if(false == stopDefaultSelection)
		{
			// A mission remembered in the scene model is reselected; otherwise the first entry by
			// priority is chosen, both after _waitTimeForShowingMission.
			if (_missionModel.selectedMission != null || _missionModel.selectedPassiveMission != null || _missionModel.selectedGrindMission != null)
				StartCoroutine(selectMission());
			else
				StartCoroutine(selectFirstMission());
		}

		// Clears the click guard so clicks are accepted after every Init.
		_ignoreDescriptionButton = false;
		// Starts the endless poll, which runs until the coroutine is stopped or this object is
		// disabled or destroyed.
		StartCoroutine(newListMissionsUpdate());
    }

	public void onPostLoadingScene()
	{
		StartCoroutine(waitForIntroAnimation());
	}

	/// <summary>
	/// Waits out the menu intro, then plays a pending episode-complete fill; it does nothing if no
	/// change is pending.
	/// </summary>
	private IEnumerator waitForIntroAnimation()
	{
		yield return new WaitForSeconds(_waitTimeForMenuIntro);
		showOnEpisodeCompleteEffect(true);
	}

	private void initMissionTabs()
	{
		// The season tab is chosen only when it has at least one main or passive mission and the
		// model does not ask for the tasks tab. Both handlers are called next because each acts
		// only when its own tab is on, so exactly one of them lays out the content.
		if(getCurrentAmountMissionOnSeasonList() > 0 && false == _missionModel.startWithTaskTabSelected)
		{
			_seasonToggle.isOn   = true;
			_tasksToggle.isOn    = false;
		}
		else
		{
			_seasonToggle.isOn   = false;
			_tasksToggle.isOn    = true;
		}

		onToggleTabSeason();
		onToggleTabTasks();
	}

	private bool isOnSeasonTab()
	{
		return _seasonToggle.isOn;
	}

	/// <summary>
	/// Acts only when the season toggle is on; when it is off, this handler only clears the
	/// description.
	/// </summary>
	public void onToggleTabSeason()
	{
		// The open description belongs to whichever entry was selected, so it is dropped on every
		// tab change.
		_missionDescriptionLogic.removeDescription();
		if(isOnSeasonTab())
		{
			_missionMainCanvasScrollTransform.sizeDelta = new Vector2(_seasonScrollSize.x, _seasonScrollSize.y);
			_missionMainCanvasViewportTransform.sizeDelta = new Vector2(_seasonViewportSize.x, _seasonViewportSize.y);
			_seasonDataContainer.SetActive(true);
			_seasonBackground.gameObject.SetActive(true);

            // Task-tab buttons are hidden here; only the tasks handler refills their pools.
            foreach (var missionLogic in _buttonSecondaryLogicList)
            {
                missionLogic.gameObject.SetActive(false);
            }

            foreach (var missionLogic in _buttonGrindLogicList)
            {
                missionLogic.gameObject.SetActive(false);
            }

            updateListMissions();
            updateListPassiveMissions();
			updateMissionsNumberNotification(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
			refreshMainContentComingSoonBanner();
		}
	}

	private void refreshMainContentComingSoonBanner()
	{
		// The coming-soon container is shared by both tabs, and each tab decides its visibility
		// from its own count.
		if(getCurrentAmountMissionOnSeasonList() == 0)
		{
			//coming soon BANNER
			_comingSoonDataContainer.SetActive(true);
		}
		else
		{
			//MISSIONS
			_comingSoonDataContainer.SetActive(false);
		}
	}

	public void onToggleTabTasks()
	{
		_missionDescriptionLogic.removeDescription();
		// Mirrors onToggleTabSeason: it lays out the tasks tab only when the season toggle is off
		// and hides the season pools.
		if(false == isOnSeasonTab())
		{
			_missionMainCanvasScrollTransform.sizeDelta = new Vector2(_tasksScrollSize.x, _tasksScrollSize.y);
			_missionMainCanvasViewportTransform.sizeDelta = new Vector2(_tasksViewportSize.x, _tasksViewportSize.y);
			_seasonDataContainer.SetActive(false);
			_seasonBackground.gameObject.SetActive(false);

            foreach (var missionLogic in _buttonLogicList)
		    {
		        missionLogic.gameObject.SetActive(false);
		    }

            foreach (var missionLogic in _buttonPassiveLogicList)
            {
                missionLogic.gameObject.SetActive(false);
            }

            updateListSecondaryMissions();
            updateListGrindMissions();
            updateMissionsNumberNotification(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
			refreshSecondaryContentComingSoonState();
		}
	}

	private void updateMissionsNumberNotification(int mainMissions, int secondaryMissions)
	{
		_seasonMissionsNumberText.text = mainMissions.ToString();
		_tasksMissionsNumberText.text  = secondaryMissions.ToString();

		// A badge shows the count of the tab that is not open, and only when that count is above
		// zero; the open tab's badge is always hidden. Example: season tab on, 0 main and 2 task
		// missions gives a visible task badge reading 2 and a hidden season badge.
		if(_seasonToggle.isOn)
		{
			_seasonMissionsNumberContainer.SetActive(false);
			if(secondaryMissions > 0)
			{
				_tasksMissionsNumberContainer.SetActive(true);
			}
			else
			{
				_tasksMissionsNumberContainer.SetActive(false);
			}
		}
		else
		{
			_tasksMissionsNumberContainer.SetActive(false);
			if(mainMissions > 0)
			{
				_seasonMissionsNumberContainer.SetActive(true);
			}
			else
			{
				_seasonMissionsNumberContainer.SetActive(false);
			}
		}

	}

	private void refreshSecondaryContentComingSoonState()
	{
		if(getCurrentAmountMissionsOnTaskList() == 0)
		{
			//coming soon BANNER
			_comingSoonDataContainer.SetActive(true);
		}
		else
		{
			//MISSIONS
			_comingSoonDataContainer.SetActive(false);
		}
	}

	public void updateSeasonEpisodeConfiguration(bool isInitialization = false)
	{
		// The banner and background sprites come from the hospital controller that owns this
		// scene.
		HospitalMainViewController hospitalController = getHospitalController();
		_seasonBanner.sprite = hospitalController.MissionSeasonBanner;
		_seasonBackground.sprite = hospitalController.MissionSeasonBackground;

		MissionSeasonsEntriesData seasonData = MissionManager.Instance.CurrentSeasonData;
        
		_seasonTabTitle.text = ScriptLocalization.Get(seasonData.Title);
		_seasonTitle.text    = ScriptLocalization.Get(seasonData.Title);

		// The episode key is the season's base plus the profile's episode number padded to two
		// digits, so episode 3 gives base + "03".
		int currentEpisodeNumber = ProfileManager.Instance.LocalProfileData.CurrentMissionContainerEpisode;
		string episodeId = seasonData.Episodetitlelocbase + currentEpisodeNumber.ToString("00");

		// Inclusive range. Example: minimum 1 and maximum 10 give 10 episodes.
		int totalEpisodes = seasonData.Maximumepisodenumber - seasonData.Minimumepisodenumber + 1;
		_episodeTitle.text = ScriptLocalization.Get(episodeId) + c_episodeSeparator + totalEpisodes;

        // On Init, or when no episode change is pending, the bar is set directly. On Init with a
        // pending change, the previous episode's progress is shown instead and the fill waits for
        // waitForIntroAnimation. Later calls with a pending change, such as after a claim, play
        // the fill right away.
        if (isInitialization || !MissionManager.Instance.HasSeasonEpisodeChanged)
        {
            _seasonProgressBar.value = MissionManager.Instance.CurrentSeasonEpisodeProgress;

            if (MissionManager.Instance.HasSeasonEpisodeChanged)
            {
                _seasonProgressBar.value = MissionManager.Instance.LastSeasonEpisodeProgress;
            }
        }
        else
        {
            showOnEpisodeCompleteEffect(false);
        }
	}

    public void showOnEpisodeCompleteEffect(bool isInitialization)
    {
        // Plays only while an episode change is pending: it shows the particles, tweens the bar
        // from its current value to 1, then clears the flag so the effect runs once per change.
        if (MissionManager.Instance.HasSeasonEpisodeChanged)
        {
            _episodeCompletedParticles.SetActive(true);
            LeanTween.value(_seasonProgressBar.gameObject, (value) => onEpisodeCompleteEffectUpdate(value), _seasonProgressBar.value, 1f, _seasonProgressBarFillTime);

            MissionManager.Instance.HasSeasonEpisodeChanged = false;
        }
    }

    private void onEpisodeCompleteEffectUpdate(float currentValue)
    {
        _seasonProgressBar.value = currentValue;

        // The last tween step reaches 1 and wraps the bar to 0, the start of the new episode.
        // Example: 0.6 rises to 1 and is then shown as 0.
        if (_seasonProgressBar.value >= 1)
        {
            _seasonProgressBar.value = 0f;
        }
    }

    /// <summary>
    /// Only sibling order changes; the pool lists and each button's bound index stay as they were,
    /// so index-based lookups keep working after the move.
    /// </summary>
    private void reorderMissionsAccordingToConfiguration()
    {
        // Iterate all missions and check if they should force one at last post in list
        foreach (var buttonLogic in _buttonLogicList)
	    {
	        if (buttonLogic.mustForceToLastPosInList())
	        {
	            buttonLogic.transform.SetAsLastSibling();
	        }
	    }

        foreach (var buttonLogic in _buttonPassiveLogicList)
        {
            if (buttonLogic.mustForceToLastPosInList())
            {
                buttonLogic.transform.SetAsLastSibling();
            }
        }
    }

	/// <summary>
	/// Static, so it can be called without an instance; it reads the managers' current lists, not
	/// this canvas's rendered counts.
	/// </summary>
	public static int getCurrentAmountMissionOnSeasonList()
	{
		return MissionManager.Instance.InListMissions.Count + PassiveMissionManager.Instance.InListMissions.Count;
	}

	public static int getCurrentAmountMissionsOnTaskList()
	{
		// Grind missions are counted from InListAllMissions, the same list the grind buttons are
		// bound to.
		return SecondaryMissionManager.Instance.InListMissions.Count + GrindMissionManager.Instance.InListAllMissions.Count;
	}

	/// <summary>
	/// Sums the ready-to-claim counts of all four managers.
	/// </summary>
	public static int getTotalMissionsReadyToClaim()
	{
		return MissionManager.Instance.missionsReadyToClaim() + PassiveMissionManager.Instance.missionsReadyToClaim() + SecondaryMissionManager.Instance.missionsReadyToClaim() + GrindMissionManager.Instance.missionsReadyToClaim();
	}

	public void updateListMissions()
	{
		// Binds button i to InListMissions[i]; buttons past the list's end are hidden, and
		// missions past the pool size get no button.
		List<ProfileActiveMissionData> missionsInList = MissionManager.Instance.InListMissions;
		_currentMissionsInList = missionsInList.Count;

		int i = 0;
		foreach (var missionLogic in _buttonLogicList)
		{
			if (i >= missionsInList.Count)
			{
				missionLogic.gameObject.SetActive(false);
				i++;
				continue;
			}

			missionLogic.gameObject.SetActive(true);

			ProfileActiveMissionData missionData = missionsInList[i];

			// The status is looked up by mission id, and a mission waiting for its prize shows
			// CollectReward instead of its objective's call to action.
			MissionStatus missionStatus = MissionManager.Instance.MissionStatus[missionData.id];
			MissionDataEntriesData missionDataConfig = missionStatus.missionData;

		    var type = missionStatus.missionState != MissionStates.CompletedWaitPrize
		        ? MissionManager.getCallToActionType(missionDataConfig.OBJECTIVEFAMILY, missionDataConfig.Objectiveid)
		        : CallToActionType.CollectReward;


            bool animateShowing = false;
			if (i >= _oldMissionsInList)
			{
				animateShowing = true;
			}

            missionLogic.Init(this, missionStatus, type, i, missionData, _missionDescriptionLogic, animateShowing);
			i++;
		}
	}

    public void updateListPassiveMissions()
    {
        // Passive entries use Manage until they are completed, then CollectReward.
        List<ProfileProcessingPassiveMissionData> passiveMissionsInList = PassiveMissionManager.Instance.InListMissions;
        _currentPassiveMissionsInList = passiveMissionsInList.Count;

        int i = 0;
        foreach (var missionLogic in _buttonPassiveLogicList)
        {
            if (i >= passiveMissionsInList.Count)
            {
                missionLogic.gameObject.SetActive(false);
                i++;
                continue;
            }

            missionLogic.gameObject.SetActive(true);

            ProfileProcessingPassiveMissionData passiveMissionData = passiveMissionsInList[i];

            PassiveMissionStatus passiveMissionStatus = PassiveMissionManager.Instance.PassiveMissionStatus[passiveMissionData.id];

            var type = passiveMissionStatus.passiveMissionState != PassiveMissionStates.CompletedWaitPrize
                ? CallToActionType.Manage
                : CallToActionType.CollectReward;

            bool animateShowing = false;
            if (i >= _oldPassiveMissionsInList)
            {
                animateShowing = true;
            }
		    
            // The button sprite is the Manage sprite whatever the type, swapped for the locked
            // image when the player's level blocks the mission.
            Sprite buttonSprite = CallToActionImageGroup.GetSprite(CallToActionType.Manage);
            if (PassiveMissionManager.Instance.isMissionBlockedByPlayerLevel(passiveMissionStatus))
            {
                buttonSprite = _missionLockedImage;
            }
		    
            missionLogic.Init(this, passiveMissionStatus, type, buttonSprite, i, passiveMissionData, _missionDescriptionLogic, animateShowing);
            i++;
        }
    }

	public void updateListSecondaryMissions()
    {
        List<ProfileActiveSecondaryMissionData> secondaryMissionsInList = SecondaryMissionManager.Instance.InListMissions;

        _currentSecondaryMissionsInList = secondaryMissionsInList.Count;

        int i = 0;
        // Config comes from the secondary data map keyed by mission id, and the state is read from
        // the profile entry itself rather than from a status table.
        var secondaryMissionMap = DataManager.Instance.SecondaryMissionDataMap;
        foreach (var missionLogic in _buttonSecondaryLogicList)
        {
            if (i >= secondaryMissionsInList.Count)
            {
                missionLogic.gameObject.SetActive(false);
                i++;
                continue;
            }

            missionLogic.gameObject.SetActive(true);

            ProfileActiveSecondaryMissionData missionData = secondaryMissionsInList[i];

            SecondaryMissionDataEntriesData missionConfig = secondaryMissionMap[missionData.id];

            var type = missionData.missionState != MissionStates.CompletedWaitPrize
                ? MissionManager.getCallToActionType(missionConfig.OBJECTIVEFAMILY, missionConfig.Objectiveid)
                : CallToActionType.CollectReward;

            bool animateShowing = false;
            if (i >= _oldSecondaryMissionsInList)
            {
                animateShowing = true;
            }

            missionLogic.Init(this, missionConfig, type, i, missionData, _missionDescriptionLogic, animateShowing);
            i++;
        }
    }

    public void updateListGrindMissions()
    {
        List<ProfileActiveGrindMissionData> grindMissionsInList = GrindMissionManager.Instance.InListAllMissions;

        _currentGrindMissionsInAllList = grindMissionsInList.Count;

        int i = 0;
        var grindMissionMap = DataManager.Instance.GrindMissionDataMap;
        foreach (var missionLogic in _buttonGrindLogicList)
        {
            if (i >= grindMissionsInList.Count)
            {
                missionLogic.gameObject.SetActive(false);
                i++;
                continue;
            }

            missionLogic.gameObject.SetActive(true);

            ProfileActiveGrindMissionData missionData = grindMissionsInList[i];

            GrindMissionsDataEntriesData missionConfig = grindMissionMap[missionData.id];

            // A completed grind shows CollectReward and a failed one CollectFail. Anything else
            // gets the call to action for a SurgeriesSucceed objective with this config's
            // objective id.
            CallToActionType type;
            if (missionData.missionState == MissionStates.CompletedWaitPrize)
            {
                type = CallToActionType.CollectReward;
            }
            else if (missionData.missionState == MissionStates.FailedGrind)
            {
                type = CallToActionType.CollectFail;
            }
            else
            {
                type = MissionManager.getCallToActionType(ObjectiveFamily.SurgeriesSucceed, missionConfig.Objectiveid);
            }

            bool animateShowing = false;
            if (i >= _oldGrindMissionsInList)
            {
                animateShowing = true;
            }

            missionLogic.Init(this, missionConfig, type, i, missionData, _missionDescriptionLogic, animateShowing);
            i++;
        }
    }

    /// <summary>
    /// Set while a click coroutine is running. The main, grind and secondary click handlers return
    /// at once when it is set, and each of their exit paths clears it.
    /// </summary>
    private bool _ignoreDescriptionButton;

    public IEnumerator OnMissionButtonClick(string entryId, CallToActionType type, int listIdx, ProfileActiveMissionData missionData)
    {
		if(_ignoreDescriptionButton)
			yield break;
		_ignoreDescriptionButton = true;

        // Tutorial-step analytics run before the claim or the action.
        checkForTutorialStepEvent(entryId, type);

        // Claim path: the reward is granted with a callback that may show the end narrative, and
        // the reward animation is awaited. Queued recruitment, the HUD claim icons and the list
        // refresh follow only after the animation.
        if (type == CallToActionType.CollectReward)
        {
            MissionStatus missionStatus = MissionManager.Instance.MissionStatus[missionData.id];
            MissionManager.Instance.giveListMissionReward(missionData, () => ExecuteAfterReward(listIdx, missionStatus));
            _animatingRewards = true;

            yield return StartCoroutine(_missionDescriptionLogic.animateRewards());

            _animatingRewards = false;

			MissionManager.Instance.checkForQueuedRecruitmentScene();

            _missionDescriptionLogic.removeDescription();
            _missionModel.sceneController.HudLogic.updateReadyToClaimIcons();

			updateListAfterReward(listIdx);
			_ignoreDescriptionButton = false;
            yield break;
        }

        Singleton<AnalyticsManager>.Instance.UiElement("MISS_002");

        // When energy is spent, the staff slots are redrawn and the coroutine waits half a second
        // before the action runs.
        if (MissionManager.Instance.useEnergyForMission(missionData))
        {
            _missionDescriptionLogic.missionStaffController.slotsUpdate();
            
            yield return new WaitForSeconds(0.5f);
        }

        MissionStatus currentMissionStatus;

        // If the entry id has no status, nothing is triggered and the guard is simply cleared.
        if (MissionManager.Instance.MissionStatus.TryGetValue(entryId, out currentMissionStatus))
        {
            // Missions with narratives open the narrative scene instead of triggering the call to
            // action here; the narrative model carries the type with useCallToAction set.
            if (currentMissionStatus.missionNarratives != null)
            {
                var narrativesModel = new MissionNarrativeSceneModel();
                narrativesModel.narrativeDataArray = currentMissionStatus.missionNarratives;
                narrativesModel.callToActionType = type;
                narrativesModel.missionEntryData = currentMissionStatus.missionData;
                narrativesModel.missionId = currentMissionStatus.missionData.Entryid;
                narrativesModel.useCallToAction = true;
                narrativesModel.isStartNarrative = true;
                MissionManager.Instance.countNarrativeShow(missionData);
                StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.MissionNarrativeScene, narrativesModel));
                _ignoreDescriptionButton = false;
                yield break;
            }

            MissionManager.Instance.CheckInListMissionsForCameraFocus();
            MissionManager.Instance.TriggerCallToActionMethod(type, false, currentMissionStatus.missionData.Objectiveid, currentMissionStatus.missionData);
        }

		_ignoreDescriptionButton = false;
    }

    /// <summary>
    /// Passed as the reward callback; it shows the end narrative through the hospital controller
    /// only when the mission has one.
    /// </summary>
    private void ExecuteAfterReward(int listIdx, MissionStatus missionStatus)
    {
        if (missionStatus.missionEndNarratives != null)
        {
            getHospitalController().DisplayEndNarrative(missionStatus);
        }
    }

    void checkForTutorialStepEvent(string entryId, CallToActionType type)
    {
        // Reports tutorial-step timing for two specific mission ids when the analytics manager
        // allows it. The duration is the current time minus the controller's step start time.
        if(Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
        {
            HospitalMainViewController hospitalController = getHospitalController();

            DateTime startTime = hospitalController.TutorialStepStartTime;

            //first mission stuff
            if(type == CallToActionType.CollectReward)
            {
                if(entryId == "MI002")
                {
                    TimeSpan timeForStep = TimeManager.Instance.CurrentTime - startTime;
                    Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("012", "FirstClaim", "011", "RoomConstruction", timeForStep);
                }
                else if(entryId == "MI003")
                {
                    TimeSpan timeForStep = TimeManager.Instance.CurrentTime - startTime;
                    Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("018", "SecondClaim", "017", "PolypScore", timeForStep);
                }
            }
            else
            {
                if(entryId == "MI002")
                {
                    TimeSpan timeForStep = TimeManager.Instance.CurrentTime - startTime;
                    Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("010", "RoomMission", "009", "MissionTutorial", timeForStep);

                    // Only this branch resets the step start time, so the next step is timed from
                    // here.
                    hospitalController.TutorialStepStartTime = TimeManager.Instance.CurrentTime;
                }
                else if(entryId == "MI003")
                {
                    TimeSpan timeForStep = TimeManager.Instance.CurrentTime - startTime;
                    Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("014", "PolypMission", "013", "StaffClaim", timeForStep);
                }
            }
        }
    }

	public IEnumerator OnGrindMissionButtonClick(GrindMissionsDataEntriesData missionConfig, 
		CallToActionType type, int listIdx,	ProfileActiveGrindMissionData missionData)
	{
		if(_ignoreDescriptionButton)
			yield break;
		_ignoreDescriptionButton = true;

		// A grind claim first restarts the room's cycle at the position found by room number, then
		// grants the reward and animates it like the other claims.
		if (type == CallToActionType.CollectReward)
		{
            var roomListPos = GrindMissionManager.Instance.GetGrindRoomListPosition(missionData.roomNumber.ToString());
			GrindMissionManager.Instance.GrindRooms[roomListPos].StartNewCycle();
			GrindMissionManager.Instance.giveListMissionReward(missionData);
			_animatingRewards = true;

            yield return StartCoroutine(_missionDescriptionLogic.animateRewards());

            _animatingRewards = false;

			MissionManager.Instance.checkForQueuedRecruitmentScene();

			_missionDescriptionLogic.removeDescription();
			_missionModel.sceneController.HudLogic.updateReadyToClaimIcons();

			updateGrindListAfterReward(listIdx);
			_ignoreDescriptionButton = false;
			yield break;
		}

		// A failed grind is dismissed without a reward animation, and the list is refreshed as
		// after a claim.
		if(type == CallToActionType.CollectFail)
		{
			_missionDescriptionLogic.removeDescription();
			_missionModel.sceneController.HudLogic.updateReadyToClaimIcons();

			GrindMissionManager.Instance.onMissionDismissed(missionData);

			updateGrindListAfterReward(listIdx);
			_ignoreDescriptionButton = false;
			yield break;
		}

        if (GrindMissionManager.Instance.useEnergyForMission(missionData))
        {
            _missionDescriptionLogic.missionStaffController.slotsUpdate();

            yield return new WaitForSeconds(0.5f);
        }

        // Reached only for types other than the two collect types, after any energy use.
        GrindMissionManager.Instance.TriggerCallToActionMethod(type, missionData, false, missionConfig.Objectiveid);

		_ignoreDescriptionButton = false;
	}

    public IEnumerator OnSecondaryMissionButtonClick(SecondaryMissionDataEntriesData missionConfig, CallToActionType type, int listIdx, ProfileActiveSecondaryMissionData missionData)
    {
		if(_ignoreDescriptionButton)
			yield break;
		_ignoreDescriptionButton = true;

        // Same claim sequence as the main handler, with no end-narrative callback.
        if (type == CallToActionType.CollectReward)
        {
            SecondaryMissionManager.Instance.giveListMissionReward(missionData);
            _animatingRewards = true;

            yield return StartCoroutine(_missionDescriptionLogic.animateRewards());

            _animatingRewards = false;

			MissionManager.Instance.checkForQueuedRecruitmentScene();

			_missionDescriptionLogic.removeDescription();
            _missionModel.sceneController.HudLogic.updateReadyToClaimIcons();

            updateSecondaryListAfterReward(listIdx);
			_ignoreDescriptionButton = false;
			yield break;
        }

        if (SecondaryMissionManager.Instance.useEnergyForMission(missionData))
        {
            _missionDescriptionLogic.missionStaffController.slotsUpdate();

            yield return new WaitForSeconds(0.5f);
        }

        SecondaryMissionManager.Instance.TriggerCallToActionMethod(type, missionData, false, missionConfig.Objectiveid);

		_ignoreDescriptionButton = false;
	}

    /// <summary>
    /// Passive entries have three states by elapsed time: zero means not started, elapsed at or
    /// above total means claimable, and anything in between offers a rush. updatePassiveMissionData
    /// supplies both spans.
    /// </summary>
    public IEnumerator OnPassiveMissionButtonClick(ProfileProcessingPassiveMissionData missionData, int listIdx, MissionDescriptionLogic missionLogic)
    {
        TimeSpan timePassed;
        TimeSpan timeTotal;
        PassiveMissionManager.Instance.updatePassiveMissionData(missionData, out timePassed, out timeTotal);

        var status = PassiveMissionManager.Instance.PassiveMissionStatus[missionData.id];

        // Re-enabled here; only the rush branch disables it again until the popup answers.
        missionLogic.button.interactable = true;

        if (timePassed == TimeSpan.Zero)
        {
            // If the mission has start narratives, the narrative scene opens and the coroutine
            // ends, skipping the camera focus.
            PassiveMissionManager.Instance.startPassiveMission(missionData);
            if (status.startNarratives != null)
            {
                var narrativesModel = new MissionNarrativeSceneModel();
                narrativesModel.narrativeDataArray = status.startNarratives;
                narrativesModel.callToActionType = CallToActionType.Manage;
                narrativesModel.missionEntryData = null;
                narrativesModel.passiveMissionEntryData = status.passiveMissionData;
                narrativesModel.missionId = status.passiveMissionData.Entryid;
                narrativesModel.useCallToAction = false;
                narrativesModel.isStartNarrative = true;
                StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.MissionNarrativeScene, narrativesModel));
                yield break;
            }
            MissionManager.Instance.CheckInListMissionsForCameraFocus();
        }
        else if(timePassed >= timeTotal)
        {
            PassiveMissionManager.Instance.giveListMissionReward(missionData);
            _animatingRewards = true;

            yield return StartCoroutine(_missionDescriptionLogic.animateRewards());

            _animatingRewards = false;
			MissionManager.Instance.checkForQueuedRecruitmentScene();

			_missionDescriptionLogic.removeDescription();
            _missionModel.sceneController.HudLogic.updateReadyToClaimIcons();
            // With end narratives, the narrative scene opens instead of the list being refreshed
            // here.
            if (status.endNarratives != null)
            {
                var narrativesModel = new MissionNarrativeSceneModel();
                narrativesModel.narrativeDataArray = status.endNarratives;
                narrativesModel.callToActionType = CallToActionType.Manage;
                narrativesModel.missionEntryData = null;
                narrativesModel.passiveMissionEntryData = status.passiveMissionData;
                narrativesModel.missionId = status.passiveMissionData.Entryid;
                narrativesModel.useCallToAction = false;
                narrativesModel.isStartNarrative = false;
                narrativesModel.episodeSnippetId = status.passiveMissionData.Endnarrativesnippetid;
                StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.MissionNarrativeScene, narrativesModel));
            }
            else
            {
                updatePassiveListAfterReward(listIdx);
            }
        }
        else
        {
            missionLogic.button.interactable = false;
            rushPassiveMission(missionData, timePassed, timeTotal, missionLogic);
        }
    }

    private void rushPassiveMission(ProfileProcessingPassiveMissionData missionData, TimeSpan timePassed, TimeSpan timeTotal, MissionDescriptionLogic missionLogic)
    {
        RushPassiveMissionPopUpModel model = new RushPassiveMissionPopUpModel();
        model.popUpIndex = PopUpSceneIndex.RushPassiveMissionPopUp;
        model.sceneController = getHospitalController();

        // Remaining time is total minus elapsed. Example: 3600 s total with 1000 s elapsed leaves
        // 2600 s; under 2 seconds, no popup is shown.
        TimeSpan rushTime = timeTotal - timePassed;
		if (rushTime.TotalSeconds < 2)
			return;

        int costValue;
        CurrencyTypes currencyType;
        // The per-hour price and currency come from the RushPassiveMissionPerHour bundle, and the
        // popup gets them with the total and remaining times.
        SlotManager.Instance.getBundlePrice("RushPassiveMissionPerHour", out costValue, out currencyType);

        model.ValueForRushingPerHour = costValue;
        model.ValueForRushingType = currencyType;

        model.ProcessTotalTime = (float)timeTotal.TotalSeconds;
        model.ProcessRemainingTime = rushTime;

        model.passiveMission = missionData;
        
        model.titleTextKey = _rushPassiveTitle;
        model.descriptionTextKey = _rushPassiveDesc;
        model.buttonDeniedTextKey = _rushPassiveDecline;

        // Declining plays the cancel sound, closes the popup and re-enables the button.
        model.onDeclineAction = () =>
                                {
                                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
									PopUpManager.Instance.CloseCurrentPopUp();
									missionLogic.button.interactable = true;
        			            };
        // Accepting only re-enables the button; += adds to any handler the model already holds.
        model.onAcceptAction += () =>
                                {
                                    missionLogic.button.interactable = true;
                                };

        PopUpManager.Instance.ShowPopUp(model);
    }

    public void updateListAfterReward(int listIdx)
    {
        // Claiming an index below the snapshot lowers it, so older entries that move up one slot
        // don't animate. Example: snapshot 3, claim index 1 gives 2; the entries now at 0 and 1
        // stay still, and a mission added at index 2 animates.
        if(listIdx < _oldMissionsInList){
        _oldMissionsInList--;
        }
        _currentMissionsInList--;

        // The description is hidden before rebuilding because its entry was just claimed.
        _missionDescriptionLogic.gameObject.SetActive(false);

        updateListMissions();

	    // Rechecks lock and requirement state on every visible button after the claim.
	    refreshLockedStateForAllMissions();
	    
        // Not an initialization call, so a pending episode change plays the fill effect now.
        updateSeasonEpisodeConfiguration();
		refreshMainContentComingSoonBanner();

		SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
	}

	public void updatePassiveListAfterReward(int listIdx)
    {
        if(listIdx < _oldPassiveMissionsInList){
        _oldPassiveMissionsInList--;
        }
        _currentPassiveMissionsInList--;

        // Passive activation is rechecked first so the rebuild sees any mission it activates.
        PassiveMissionManager.Instance.checkForActivation();
        _missionDescriptionLogic.gameObject.SetActive(false);

        updateListPassiveMissions();

	    refreshLockedStateForAllMissions();
	    
        updateSeasonEpisodeConfiguration();
		refreshMainContentComingSoonBanner();

        SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
	}

    public void updateSecondaryListAfterReward(int listIdx)
    {
        // Same snapshot adjustment as updateListAfterReward, applied to the secondary list; it
        // refreshes only the task-tab banner.
        if (listIdx < _oldSecondaryMissionsInList)
        {
            _oldSecondaryMissionsInList--;
        }
        _currentSecondaryMissionsInList--;

        _missionDescriptionLogic.gameObject.SetActive(false);

        updateListSecondaryMissions();

		refreshSecondaryContentComingSoonState();

		SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
	}

	public void updateGrindListAfterReward(int listIdx)
	{
		// Same adjustment for grind entries; it also runs after a failed grind is dismissed.
		if (listIdx < _oldGrindMissionsInList)
        {
            _oldGrindMissionsInList--;
        }

        _currentGrindMissionsInAllList--;
		_missionDescriptionLogic.gameObject.SetActive(false);

		updateListGrindMissions();

		refreshSecondaryContentComingSoonState();

		SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
	}

    private IEnumerator newListMissionsUpdate()
    {
	    // Checked once a second, and only growth is detected, meaning counts above the rendered
	    // ones. Because && binds tighter than ||, _animatingRewards blocks only the season-tab
	    // branch.
	    while (true)
	    {
		    bool hasDifferentCountInSeason = MissionManager.Instance.InListMissions.Count > _currentMissionsInList
		                                     || PassiveMissionManager.Instance.InListMissions.Count >
		                                     _currentPassiveMissionsInList;

		    bool hasDifferentCountInTask = SecondaryMissionManager.Instance.InListMissions.Count >
		                                   _currentSecondaryMissionsInList
		                                   || GrindMissionManager.Instance.InListAllMissions.Count >
		                                   _currentGrindMissionsInAllList;

		    if (!_animatingRewards && isOnSeasonTab() && hasDifferentCountInSeason
		        || !isOnSeasonTab() && hasDifferentCountInTask)
		    {
			    // Keep mission selected
			    string selectedMissionId = _missionDescriptionLogic.getSelectedMissionId();
			    GameLog.Log("Force update mission list, reactive description for this mission: " + selectedMissionId);
			    _missionDescriptionLogic.removeDescription();

			    if (isOnSeasonTab())
			    {
				    updateListMissions();
				    updateListPassiveMissions();
				}
			    else
			    {
				    updateListSecondaryMissions();
				    updateListGrindMissions();
			    }

			    if (selectedMissionId != string.Empty)
			    {
				    selectMissionById(selectedMissionId);
			    }

            SetListMissions(getCurrentAmountMissionOnSeasonList(), getCurrentAmountMissionsOnTaskList());
		    }

		    yield return new WaitForSeconds(1);
	    }
    }

    public HospitalMainViewController getHospitalController()
	{
		return _missionModel.sceneController;
	}

	private IEnumerator selectMission()
	{
		// The main and passive lookups compare by reference against the list entry at each
		// button's ListIdx and stop at the first inactive button. The grind lookup compares ids
		// and scans the whole pool.
		yield return new WaitForSeconds(_waitTimeForShowingMission);
		if (_missionModel.selectedMission != null)
		{
			List<ProfileActiveMissionData> missionsInList = MissionManager.Instance.InListMissions;
			foreach (var missionLogic in _buttonLogicList)
			{
				if (missionLogic.gameObject.activeInHierarchy)
				{
					if (missionsInList[missionLogic.ListIdx] == _missionModel.selectedMission)
					{
						missionLogic.OnSelect();
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
        else if (_missionModel.selectedPassiveMission != null)
        {
            List<ProfileProcessingPassiveMissionData> missionsInList = PassiveMissionManager.Instance.InListMissions;
            foreach (var missionLogic in _buttonPassiveLogicList)
            {
                if (missionLogic.gameObject.activeInHierarchy)
                {
                    if (missionsInList[missionLogic.ListIdx] == _missionModel.selectedPassiveMission)
                    {
                        missionLogic.OnSelect();
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        else if (_missionModel.selectedGrindMission != null)
        {
            foreach (var missionLogic in _buttonGrindLogicList)
            {
                if (missionLogic.gameObject.activeInHierarchy &&
                    missionLogic.MissionData.id == _missionModel.selectedGrindMission.id)
                {
                    missionLogic.OnSelect();
                    break;
                }
            }
        }

        yield break;
	}

    private IEnumerator selectFirstMission()
    {
        yield return new WaitForSeconds(_waitTimeForShowingMission);
        // Priority order: passive entries not forced last, then main entries not forced last, then
        // forced-last passive entries, then forced-last main entries. The first active match is
        // selected.
        foreach (var passiveMissionLogic in _buttonPassiveLogicList)
        {
            if (passiveMissionLogic.gameObject.activeInHierarchy && !passiveMissionLogic.mustForceToLastPosInList())
            {
                    passiveMissionLogic.OnSelect();
                    yield break;
            }
        }
        foreach (var missionLogic in _buttonLogicList)
	    {
	        if (missionLogic.gameObject.activeInHierarchy && !missionLogic.mustForceToLastPosInList())
	        {
    		    missionLogic.OnSelect();
	            yield break;
	        }
	    }
        foreach (var passiveMissionLogic in _buttonPassiveLogicList)
        {
            if (passiveMissionLogic.gameObject.activeInHierarchy && passiveMissionLogic.mustForceToLastPosInList())
            {
                passiveMissionLogic.OnSelect();
                yield break;
            }
        }
        foreach (var missionLogic in _buttonLogicList)
        {
	        if (missionLogic.gameObject.activeInHierarchy && missionLogic.mustForceToLastPosInList())
	        {
	            missionLogic.OnSelect();
	            yield break;
	        }
	    }
    }

    /// <summary>
    /// Searches the main buttons, then the passive buttons, by mission id, stopping each pass at
    /// the first inactive button; if nothing matches, nothing is selected.
    /// </summary>
    private void selectMissionById(string id)
    {
		List<ProfileActiveMissionData> missionsInList = MissionManager.Instance.InListMissions;
		foreach (var missionLogic in _buttonLogicList)
		{
			if (missionLogic.gameObject.activeInHierarchy)
			{
				if (missionsInList[missionLogic.ListIdx].id == id)
				{
					missionLogic.OnSelect();
					return;
				}
			}
            else
            {
                break;
            }
		}

        List<ProfileProcessingPassiveMissionData> passiveMissionsInList = PassiveMissionManager.Instance.InListMissions;
        foreach (var missionLogic in _buttonPassiveLogicList)
        {
            if (missionLogic.gameObject.activeInHierarchy)
            {
                if (passiveMissionsInList[missionLogic.ListIdx].id == id)
                {
                    missionLogic.OnSelect();
                    return;
                }
            }
            else
            {
                break;
            }
        }
    }
	
	public void onMissionSceneFocus()
    {
        // Refreshes staff stat bonuses through the description's staff controller.
        _missionDescriptionLogic.missionStaffController.setStaffStatsBonuses();
    }

	public void refreshLockedStateForAllMissions()
	{
		// Refreshes lock and requirement state on the active buttons of all four pools; hidden
		// buttons are skipped.
		foreach (var missionLogic in _buttonLogicList)
		{
			if (missionLogic.gameObject.activeInHierarchy)
			{
				missionLogic.checkForLockedState();
				missionLogic.UpdateMissionRequirementStatus();
			}
		}

		foreach (var missionLogic in _buttonPassiveLogicList)
		{
			if (missionLogic.gameObject.activeInHierarchy)
			{
                missionLogic.checkForLockedState();
                missionLogic.UpdateMissionRequirementStatus();
			}
		}

		foreach (var missionLogic in _buttonSecondaryLogicList)
		{
			if (missionLogic.gameObject.activeInHierarchy)
			{
                missionLogic.checkForLockedState();
                missionLogic.UpdateMissionRequirementStatus();
			}
		}

		foreach (var missionLogic in _buttonGrindLogicList)
		{
			if (missionLogic.gameObject.activeInHierarchy)
			{
                missionLogic.checkForLockedState();
                missionLogic.UpdateMissionRequirementStatus();
			}
		}
	}

	/// <summary>
	/// Called after every list rebuild: the badges are updated first, then the force-last entries
	/// are moved to the end.
	/// </summary>
	public void SetListMissions(int mainMissions, int secondaryMissions)
	{
		updateMissionsNumberNotification(mainMissions, secondaryMissions);
		reorderMissionsAccordingToConfiguration();
	}

	public Sprite getImageForRewardType(MissionRewardType rewardType, string rewardAmount)
	{
		// The amount is passed along so the config can choose a sprite by amount as well as by
		// reward type.
		return _rewardsSpriteConfig.GetSpriteForRewardType(rewardType, rewardAmount);
	}

	public Sprite MissionLockedImage
	{
		get { return _missionLockedImage; }
	}

	public MissionCanvasBgColorsConfig MissionBgColorsConfig;

    public MissionDescriptionLogic MissionDescriptionLogic
	{
		get
		{
			return _missionDescriptionLogic;
		}
	}

	public MissionMainSceneController MissionController
    {
        get
        {
            return _missionController;
        }
    }

	private bool checkForForcedMissionSelection()
	{
		// Applies only when the current god box is SnippetMissionButton. The first main button
		// flagged force-last is selected and the scroll jumps to the bottom (0), where the reorder
		// in SetListMissions placed it. Returns true to suppress the default selection.
		if(GodBoxManager.Instance.CurrentGodBoxID == GodBoxID.SnippetMissionButton)
		{
			foreach (var missionLogic in _buttonLogicList)
			{
				if(missionLogic.mustForceToLastPosInList())
				{
					_missionMainCanvasScroll.verticalNormalizedPosition = 0;
					missionLogic.OnSelect();
					return true;
				}
			}
		}
		return false;
	}
}
