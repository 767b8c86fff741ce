using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class BoostIndicatorManager : Singleton<BoostIndicatorManager>
{
    [SerializeField]
	private GameObject _researchFlowContainer;

    // =========================================================
    // INDICATOR VARS
    // =========================================================

    [SerializeField]
    private Text _boostTimer;

    [SerializeField]
    private Image _boostIcon;

    [SerializeField, Tooltip("Stores the needed boost icons, put the default research icon (no boost) at index 0")]
    private Sprite[] _indicatorIcons;

    [SerializeField]
    private GameObject _researchIconContainer;

    [SerializeField]
    private GameObject _boostIconContainer;

    [SerializeField]
    private GameObject _notificationIcon;

    // =========================================================
    // ATTRIBUTES
    // =========================================================

    private GameBoostStatus _currentBoost = null;
    private ProfileResearchNodeData _nodeData = null;
    private ResearchNodeStatus _nodeStatus = null;

    private bool _isAnyBoostActive = false;

    private HospitalTopBarButtonLogic _indicatorButton = null;

    [SerializeField]
    private float _updateRate = 1.0f;
    /// <summary>
    /// The refresh loop always waits one second; _updateRate is not read when this wait is built.
    /// </summary>
    private YieldInstruction waitTime = new WaitForSeconds(1f);

    public bool IsAnyBoostActive
    {
        get{ return _isAnyBoostActive; }
        set{ _isAnyBoostActive = value; }
    }

    private IEnumerator Start()
    {
		// Start waits for initialization because the research, boost and mission managers are read
		// right after.
		while(!Singleton<InitializationManager>.Instance.IsInitializationReady)
		{
			yield return null;
		}
        _indicatorButton = _researchFlowContainer.GetComponent<HospitalTopBarButtonLogic>();

        UpdateBoostStatus();
		UpdateShowResearchButton();
		StartCoroutine(DynamicUpdate());
    }

    /// <summary>
    /// Sets the highest priority boost status (first in the queue) is there is any
    /// </summary>
    public void UpdateBoostStatus()
    {
        // Wait until all systems are ready to update the boost indicator.
        // We need to do this because the boost indicator may be updated on initialization or scene loading.
        if(!Singleton<InitializationManager>.Instance.IsInitializationReady) return;

        _nodeData = Singleton<ResearchNodeManager>.Instance.GetFirstRunningOrWaitingForClaimResearchNode();

        if(_nodeData != null)
        {
            // The status dictionary is indexed before the null checks below, so a missing id
            // throws here and a null status fails on the next line before the logged error is
            // reached.
            _nodeStatus = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus[_nodeData.id];
            _currentBoost = Singleton<GameBoostsManager>.Instance.GetGameBoostById(_nodeStatus.researchNodeData.Boostid, _nodeStatus.Level);

            if(_nodeStatus == null || _nodeStatus.researchNodeData == null)
            {
                GameLog.LogError(string.Format("Unable to find node with id {0}", _nodeData.id));
                return;
            }
            else if(_currentBoost == null)
            {
                GameLog.LogError(string.Format("Unable to find boost with id {0}", _nodeStatus.researchNodeData.Boostid));
                return;
            }
            else if(_currentBoost != null && _nodeStatus.researchNodeData.Boostid != _currentBoost.boostId)
            {
                GameLog.LogError("Current active boost doesn't match with current active node, check internal logic");
                return;
            }
        }

        // A boost counts as active only while its node is Processing; a node waiting for its prize
        // leaves this false so the indicator shows the research icon and the claim notice instead.
        _isAnyBoostActive = _nodeData != null && _nodeStatus.researchNodeState == ResearchNodeStates.Processing && _currentBoost.IsValid;

        UpdateBoostIndicator();
    }

	private IEnumerator DynamicUpdate()
	{
		while(!Singleton<InitializationManager>.Instance.IsInitializationReady)
		{
			yield return null;
		}

        while (true)
        {
            // Refreshing every second keeps the countdown and the claim notice current without
            // recomputing which node is active.
            UpdateBoostIndicator();
            yield return waitTime;
        }
	}

    /// <summary>
    /// Calls the action associated to the boost indicator
    /// </summary>
    public void CallIndicatorAction() // Called on Main Scene
    {
        // Clicks are ignored until the research tutorial mission has started, matching the rule
        // that keeps the button hidden.
        if(!Singleton<ProfileManager>.Instance.LocalProfileData.StartedResearchTutorialMission)
        {
            return;
        }

        if(null != _indicatorButton)
        {
            _indicatorButton.OnButtonClick(); // Go to Research Machine Scene
        }
        else
        {
            // The button may be clicked before Start has cached its logic component, so it is
            // fetched on demand.
            _indicatorButton = _researchFlowContainer.GetComponent<HospitalTopBarButtonLogic>();
            _indicatorButton.OnButtonClick();
        }
    }

    /// <summary>
    /// Updates the boost indicator graphics
    /// </summary>
    private void UpdateBoostIndicator()
    {
        _boostIconContainer.SetActive(_isAnyBoostActive);
        _researchIconContainer.SetActive(!_isAnyBoostActive);
        _notificationIcon.SetActive(false);

        if (_isAnyBoostActive && _currentBoost != null)
        {
            // The boost type enum value is used directly as the icon index, so the icon array must
            // hold one sprite per type in enum order, with the plain research icon at index 0.
            _boostIcon.sprite = _indicatorIcons[(int)_currentBoost.boostData.GAMEBOOSTTYPE];
            Constants.formatTimeAndSetText(_boostTimer, _currentBoost.timeRemaining, true);
        }
        else if (_nodeStatus != null)
        {
            // The notification is cleared above on every refresh and turned on only when no boost
            // is shown and the node has finished and awaits its prize.
            _notificationIcon.SetActive(_nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize);
        }

		// This runs on every refresh, so the running-research help pop-up is requested only while
		// the pop-up manager still allows it.
		if (!Singleton<GodBoxManager>.Instance.CanExecuteGodBox (GodBoxID.ResearchRunning, "", null))
		{
			return;
		}

		// if this is the main scene and there is any boost active, we should display the god box explaining the current research in progress
		bool isMainScene = Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.HospitalMainView;
		if ( isMainScene && (_isAnyBoostActive) ){
			// show the godbox
			Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay (GodBoxID.ResearchRunning, "", 
				() => {
					// when the research is running, pressing the topbar button, should take us to our current research scene (or research tail scene)
					if(null != _indicatorButton)
					{
						_indicatorButton.OnButtonClick();
					}
				}
			, null);
		}
    }

    /// <summary>
    /// Updates the research display
    /// </summary>
    public void UpdateShowResearchButton()
    {
        // Hide before consulting if we can show it
        _researchFlowContainer.SetActive(false);

		// shows the research flow only when the last scene visited is the main view
		bool isMainScene = Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.HospitalMainView;

		// shows the research flow only if there is any available topic
		bool isAnyTopicAvailable = Singleton<ResearchTopicManager>.Instance.IsAnyTopicAvailable ();

		// shows the research flow only if the mission that updates the unique topic was finished
		MissionStatus tutorialResearchStatus;
		// If the mission status is missing, the button stays hidden rather than showing for a
		// tutorial that may never have run.
		bool isTutorialMissionFinished = false; // by default we consider that the mission has not been finished, special case when sql2json data is updated
		if(!Singleton<MissionManager>.Instance.MissionStatus.TryGetValue("MI068_Research", out tutorialResearchStatus))
		{
			GameLog.LogError("Couldn't find mission MI068_Research status");
		}else{
			isTutorialMissionFinished = Singleton<MissionManager>.Instance.MissionStatus["MI068_Research"].missionState != MissionStates.Dormant;
		}
        // Both the mission leaving Dormant and the profile flag are required before the button can
        // appear.
        isTutorialMissionFinished &= Singleton<ProfileManager>.Instance.LocalProfileData.StartedResearchTutorialMission;
        if( isMainScene && isAnyTopicAvailable  && isTutorialMissionFinished )
        {
            _researchFlowContainer.SetActive(true);
            // The boost state is refreshed only once the container is visible, so the indicator is
            // correct the moment it appears.
            UpdateBoostStatus();

			// show the research button explanation godbox
			Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay (GodBoxID.ResearchTopics, "", null, null);
        }
    }
}
