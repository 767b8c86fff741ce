/*
 * Drives the start/claim button of one research node and shows one of three views (available, in
 * progress, claim ready) based on the node's state and its linked game boost. Init caches the
 * node, topic and boost data and must run before UpdateButtonState or OnButtonClick, which both
 * recompute the boost flags through CheckBoostState. A click either starts the node together with
 * its boost or claims a finished node. Both paths lock the scene's back transition and turn off
 * top bar buttons during an animation wait. Starting then refreshes the rank and closes additive
 * scenes, while claiming opens the research tree or topics window and closes this scene.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ResearchNodeStartButtonLogic : MonoBehaviour {

    #region Fields

    [SerializeField]
    private GameObject _available = null;

    [SerializeField]
    private GameObject _inProgress = null;

    [SerializeField]
    private GameObject _claimReady = null;

    [SerializeField]
    private Text _availableText = null;

    [SerializeField]
    private Text _inProgressTime = null;

    [SerializeField]
    private Text _claimReadyText = null;

    [SerializeField]
    private Text _researchCostText = null;

    [SerializeField]
    private Slider _progressBar = null;

    [SerializeField]
    private Animator _boostDescriptionAnimator = null;

    [SerializeField]
    private Animator _requirementsDescriptionAnimator = null;

    private Button _button = null;
    private Animator _buttonAnimator = null;

    private YieldInstruction waitTime = new WaitForSeconds(0.5f);

    private ResearchTopicStatus _topicStatus = null;
    private ResearchNodeStatus _nodeStatus = null;
    private ResearchNodesDataEntriesData _nodeData = null;
    private GameBoostStatus _boostStatus = null;
    private GameBoostsDataEntriesData _boostData = null;
    private ProfileResearchNodeData _nodeProfileData = null;

    private ResearchDetailsMainCanvasLogic _controller = null;
    private ResearchDetailsSceneController _mainSceneController = null;
    private HospitalMainViewController _hospitalController = null;

    private int _hashForInProgress = 0;
    private bool _boostIsActive = false;
    private bool _boostCompleted = false;
    private int _inProgressTriggerHash;
    private int _startTriggerHash;
    private int _doneTriggerHash;

    /// <summary>
    /// Latches true the first time the boost is seen completed. CheckBoostState then keeps treating
    /// the boost as completed even if the manager stops reporting it, and the animator's InProgress
    /// bool is no longer written.
    /// </summary>
    private bool _finalState = false;

    #endregion

    #region MonoBehaviour implementation

    /// <summary>
    /// The Button is required by the attribute, but the Animator is optional and may be null, which
    /// UpdateButtonState checks.
    /// </summary>
    public void Awake() {
        _button = GetComponent<Button>();
        _buttonAnimator = GetComponent<Animator>();
    }

    #endregion

    public void Init(ResearchDetailsMainCanvasLogic controller, ProfileResearchNodeData nodeProfileData, ResearchNodeStatus nodeStatus, ResearchDetailsSceneController mainSceneController) {
        _nodeStatus = nodeStatus;
        _nodeProfileData = nodeProfileData;
        _nodeData = nodeStatus.researchNodeData;
        _controller = controller;
        _mainSceneController = mainSceneController;
        // _controller must be non-null here, while _hospitalController may be null, and
        // StartNodeBoost checks it before use.
        _hospitalController = _controller.SceneModel.sceneController;

        // Trigger hashes are computed on each Init and are used with SetTrigger on the two
        // description animators.
        _inProgressTriggerHash = Animator.StringToHash("InProgress");
        _doneTriggerHash = Animator.StringToHash("Done");
        _startTriggerHash = Animator.StringToHash("Start");

        if(_nodeStatus == null) {
            GameLog.LogError("Given ResearchNodeStatus nodeStatus is null or invalid, cannot continue.");
            return;
        }

        // TryGetValueWithDefaultReturn gives null for an unknown topic id, and this status's
        // treeLevel is read when fetching the boost.
        _topicStatus = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(_nodeStatus.researchNodeData.Topicid, null);
        _nodeData = _nodeStatus.researchNodeData;

        LeveledResearchNode leveledNode = new LeveledResearchNode(nodeStatus.researchNodeData.Entryid);
        // The displayed cost is computed by LeveledResearchNode for this entry id rather than read
        // from _nodeData.
        _researchCostText.text = Constants.GetCultureLocalizedAmount(leveledNode.CurrencyCost());

        // If the node's boost id has no boost data, Init stops here, leaving _boostStatus null and
        // the button in its prefab state.
        if(!Singleton<DataManager>.Instance.BoostsDataMap.TryGetValue(_nodeStatus.researchNodeData.Boostid, out _boostData)) {
            GameLog.LogError("Given ResearchNodeStatus boost id is null or invalid, cannot continue.");
            return;
        }

        // The boost status is fetched for this boost id at the topic's current tree level.
        _boostStatus = Singleton<GameBoostsManager>.Instance.GetGameBoostById(_boostData.Entryid, _topicStatus.treeLevel);

        CheckBoostState();

        // The argument only matters in the InList branch of UpdateButtonState, where an idle node
        // becomes interactable.
        UpdateButtonState(!_boostIsActive);

        if(null != _boostDescriptionAnimator) {
            // The description animator gets its in-progress trigger both while the boost runs and
            // after the boost has finished but before the prize is claimed.
            bool closedBoostWaitingReward = _boostCompleted && _nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize;
            bool isInProgressBoost = _boostIsActive && _nodeStatus.researchNodeState == ResearchNodeStates.Processing;
            if(isInProgressBoost || closedBoostWaitingReward) {
                _boostDescriptionAnimator.SetTrigger(_inProgressTriggerHash);
            }
        }
        // Clears any latch set by the two checks above, so each Init starts from the manager's
        // live completion state.
        _finalState = false;
    }

    private void CheckBoostState() {
        // Example: the manager reports the boost completed, so _boostCompleted becomes true and
        // _finalState latches. If the manager later reports it not completed, _finalState still
        // keeps _boostCompleted true and _boostIsActive false.
        _boostCompleted = Singleton<GameBoostsManager>.Instance.IsGameBoostCompleted(_boostStatus.boostId) || _finalState;
        // Active means not completed, valid and not expired. An expired boost that is not
        // completed counts as neither, and only the InList branch of UpdateButtonState accepts
        // that combination.
        _boostIsActive = !_boostCompleted && _boostStatus.IsValid && !_boostStatus.HasExpired;
        if(!_finalState && _boostCompleted) {
            _finalState = true;
        }
    }

    /// <summary>
    /// canStartResearch feeds only the InList branch, and node states other than the three handled
    /// leave the visuals as they were.
    /// </summary>
    public void UpdateButtonState(bool canStartResearch) {
        CheckBoostState();
        // Once the latch is set, the InProgress bool keeps its last value.
        if(null != _buttonAnimator && !_finalState) {
            _buttonAnimator.SetBool("InProgress", _boostIsActive);
        }

        //---Update button to claim prize---
        if(_boostCompleted && _nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize) {
            _button.interactable = true;
            _claimReady.SetActive(true);
            _available.SetActive(false);
            _inProgress.SetActive(false);
            // The claim view always shows a full progress bar.
            _progressBar.value = _progressBar.maxValue;

            // Asks for a claim god box whose callback goes through OnButtonClick, which re-checks
            // state before claiming. This request is made on every UpdateButtonState call while
            // the node is in this state.
            Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.ResearchClaim, string.Empty, ()=> {
                OnButtonClick();
            });
        }
        //---Update button state for research nodes in progress---
        else if(_boostIsActive && _nodeStatus.researchNodeState == ResearchNodeStates.Processing) {
            // The button stays disabled while the boost runs, and only the remaining time and
            // progress are shown.
            _button.interactable = false;
            _claimReady.SetActive(false);
            _available.SetActive(false);
            _inProgress.SetActive(true);
            Constants.formatTimeAndSetText(_inProgressTime, _boostStatus.timeRemaining, true);

            _progressBar.minValue = 0f;
            _progressBar.maxValue = _boostStatus.localTimeSpan;
            // The bar is treated in minutes and filled by elapsed time. For example, a
            // localTimeSpan of 60 with 15 minutes left gives a value of 45.
            _progressBar.value = _progressBar.maxValue - (float)_boostStatus.timeRemaining.TotalMinutes;
            

        }
        //---Update button state for new research nodes---
        else if(!_boostCompleted && !_boostIsActive && _nodeStatus.researchNodeState == ResearchNodeStates.InList) {
            _button.interactable = canStartResearch; // Change interactable based on required resources availability.
            _claimReady.SetActive(false);
            _available.SetActive(true);
            _inProgress.SetActive(false);
        }
    }

    /// <summary>
    /// Clicks outside the two valid states are ignored, so clicking while the boost runs does
    /// nothing.
    /// </summary>
    public void OnButtonClick() {
        CheckBoostState();
        // Start button and resources check
        if(!_boostIsActive && !_boostCompleted && (_nodeStatus.researchNodeState == ResearchNodeStates.InList)) {
            StartCoroutine(StartNodeBoost());
        } else if(_boostCompleted && _nodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize) {
            StartCoroutine(ClaimNode());
        }
    }

    private IEnumerator ClaimNode() {
        // If ClaimResearchNode returns false, the coroutine ends with nothing changed.
        bool couldClaim = Singleton<ResearchNodeManager>.Instance.ClaimResearchNode(_nodeProfileData);
        if(couldClaim) {
            // Dynamic canvas updates are turned off and the button is locked, so no second claim
            // can be sent during the outro.
            _controller.ContinueDynamicUpdate(false);
            _button.interactable = false;
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonClaim);
            if(null != _requirementsDescriptionAnimator) {
                _requirementsDescriptionAnimator.SetTrigger(_doneTriggerHash);
            }
            // The topic's tree is refreshed before leaving so it reflects the claimed node.
            Singleton<ResearchNodeManager>.Instance.UpdateTreeByTopicId(_nodeStatus.researchNodeData.Topicid, true);

            // Disable back transition
            _mainSceneController.DisableBackTransition();
            _mainSceneController.ToggleTopBarInteractions(false);
            // Top bar buttons stay off only for this 0.85 s wait and are turned back on before
            // navigating.
            yield return new WaitForSeconds(0.85f);
            _mainSceneController.ToggleTopBarInteractions(true);
            
            string topicId = _nodeStatus.researchNodeData.Topicid;
            // With tree level-up enabled the player always goes back to the tree. Otherwise, a
            // topic whose end nodes are all completed and claimed is reset and the topics window
            // opens instead.
            if(Singleton<ResearchTopicManager>.Instance.TreeLevelUpEnabled) {
                StartCoroutine(GoToResearchTreeSceneAndCloseCurrentScene(topicId));
            } else {
                if(Singleton<ResearchTopicManager>.Instance.AreAllEndNodesCompleted(topicId) && Singleton<ResearchTopicManager>.Instance.AreAllEndNodeRewardsClaimedForTopic(topicId)) {
                    Singleton<ResearchTopicManager>.Instance.ResetCompleteTree(topicId);
                    StartCoroutine(GoToResearchTopicsWindowAndCloseCurrentScene());
                } else {
                    StartCoroutine(GoToResearchTreeSceneAndCloseCurrentScene(topicId));
                }
            }
        }
    }

    private IEnumerator GoToResearchTopicsWindowAndCloseCurrentScene() {
        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MedicalResearchScene, new ResearchTopicsWindowSceneModel(_controller.SceneModel.sceneController)));
        // The next scene is opened first, and one more frame passes before this scene is closed.
        yield return null;
        Singleton<SceneTransitionManager>.Instance.CloseAdditiveScene(_mainSceneController);
    }

    private IEnumerator GoToResearchTreeSceneAndCloseCurrentScene(string topicId) {
        yield return StartCoroutine(Singleton<ResearchTopicManager>.Instance.OpenResearchTreeSceneByTopicId(topicId));
        // As with the topics window, the tree scene is opened and a frame passes before this scene
        // is closed.
        yield return null;
        Singleton<SceneTransitionManager>.Instance.CloseAdditiveScene(_mainSceneController);
    }

    private IEnumerator StartNodeBoost() {
        //---Start selected boost---
        bool couldStart;
        ResearchTopicStatus researchTopicLiveData = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(_nodeStatus.researchNodeData.Topicid, null);
        {
            // The && short-circuits, so the boost is started only if the node start succeeded. If
            // either step fails, couldStart is false and the coroutine exits before any visual
            // change.
            couldStart = Singleton<ResearchNodeManager>.Instance.StartResearchNode(_nodeProfileData) && Singleton<GameBoostsManager>.Instance.StartGameBoost(_boostData.Entryid, researchTopicLiveData.treeLevel);
        }
        
        if(!couldStart) {
            yield break;
        }
        _controller.ContinueDynamicUpdate(false);
        _button.interactable = false;

        // Only these three boost types have a start sound, and other types play none.
        switch(_boostData.GAMEBOOSTTYPE) {
            case GameBoostType.PatientsGenerator:
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.BoostPatientsGenerator);
            break;
            case GameBoostType.Beds:
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.BoostBeds);
            break;
            case GameBoostType.BreakRoomEnergyRegen:
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.BoostBreakRoomEnergyRegen);
            break;
        }

        if(null != _boostDescriptionAnimator) {
            _boostDescriptionAnimator.SetTrigger(_startTriggerHash);
        }

        // The tree is refreshed before the wait so it reflects the started node.
        Singleton<ResearchNodeManager>.Instance.UpdateTreeByTopicId(_nodeStatus.researchNodeData.Topicid, true);

        // Disable back transition
        _mainSceneController.DisableBackTransition();
        // Unlike ClaimNode, this path does not turn top bar buttons back on itself;
        // ResearchDetailsSceneController.OnDispose does that.
        _mainSceneController.ToggleTopBarInteractions(false);
        // Wait for start animations to finish
        yield return new WaitForSeconds(1.85f);

        //WORKAROUND FOR UPDATING THE BOOST INDICATORS
        Singleton<BoostIndicatorManager>.Instance.UpdateBoostStatus();

        //---Add exp if needed---
        if(_hospitalController != null) {
            // The rank bar receives the node's Reputationreward before rank and level are saved.
            // It is then reinitialised, and a queued rank-up pop-up is checked after the bar
            // animation length plus 0.5 s.
            _hospitalController.PlayerHudLogic.PlayerRank.RefreshAppareance(_nodeData.Reputationreward, 0);
        }
        Singleton<ProfileManager>.Instance.LocalProfileData.savePlayerRankAndLevel(_hospitalController);
        
        if(_hospitalController != null) {
            _hospitalController.PlayerHudLogic.PlayerRank.InitializeBarValues();
            _hospitalController.CheckForQueuedRankUpPopUp(_hospitalController.PlayerHudLogic.PlayerRank.AnimationLenght + .5f);
        }

        // Closes every active additive scene, this one included, without refocusing.
        if(Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive()) {
            Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenesNoFocus();
        }
    }
}
