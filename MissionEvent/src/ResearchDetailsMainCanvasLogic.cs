/*
 * Drives the research detail canvas for one research node. Init must run first: it finds the node
 * status by the model's node id, loads or creates and saves the topic and node profile records,
 * and picks the running boost or the one for the topic's tree level. It then fills the static
 * texts and starts a coroutine that rechecks requirements every half second. Each recheck asks the
 * research manager about staff, resources, currency and the node's current state, then sets the
 * start button and the success/failed markers. A tutorial coroutine can highlight staff slots and
 * then the start button, storing its progress as a profile step counter (1, 2, 3).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchDetailsMainCanvasLogic : MonoBehaviour {
    [Header("Node")]
    [SerializeField]
    private Text _researchTitle;
    [SerializeField]
    private Text _researchDescription;
    [SerializeField]
    private ResearchNodeStartButtonLogic _startButton;

    [Header("Boost")]
    [SerializeField]
    private Text _boostTitle;
    [SerializeField]
    private Text _boostDescription;
    [SerializeField]
    private Image _boostIcon;
    [SerializeField]
    private Text _boostPercentage;
    [SerializeField]
    private Text _boostTime;

    [Header("Requeriments")]
    [SerializeField]
    private ResearchStaffController _researchStaffController;

    [Header("Reward")]
    [SerializeField]
    private Text _rewardAmount;
    [SerializeField]
    private GameObject _reputationBoostIcon;
    [SerializeField]
    private Shadow _reputationBoostTextEffect;

    [Header("Resources")]
    [SerializeField]
    private ResearchResourceController _resourceController;

    [SerializeField]
    private GameObject _staffRequirementSuccess;

    [SerializeField]
    private GameObject _staffRequirementFailed;

    [SerializeField]
    private GameObject _resourcesRequirementSuccess;

    [SerializeField]
    private GameObject _resourcesRequirementFailed;

    [SerializeField]
    private Animator _canvasBoostAnimator;

    /// <summary>
    /// Indexed by the boost's GameBoostType cast to int, and only used when at least three sprites
    /// are assigned.
    /// </summary>
    [SerializeField]
    private Sprite[] _boostIcons = {};

    private ResearchDetailsSceneController _researchController;
    private ResearchDetailSceneModel _researchModel;
    private ProfileResearchTopicData _topicData;
    /// <summary>
    /// Filled in Init in the same loop as _staffStatNeeded, so index i of both lists describes the
    /// same staffNeeded entry.
    /// </summary>
    private List<StaffCategory> _staffCategoryNeeded = new List<StaffCategory>();
    private List<TrainingItemTypes> _staffStatNeeded = new List<TrainingItemTypes>();
    private ResearchNodeStatus _researchNodeStatus;
    private ResearchNodesDataEntriesData _researchNodeData;
    /// <summary>
    /// Init replaces this with the profile's processing record or a newly saved one; the initial
    /// empty instance remains only when the node status lookup fails.
    /// </summary>
    private ProfileResearchNodeData _activeResearchData = new ProfileResearchNodeData();
    private LeveledResearchNode _leveledResearchNode;
    /// <summary>
    /// Captured once in Init and used by UpdateStaffRequirements, while the periodic check reads
    /// the node state again on each pass.
    /// </summary>
    private bool _currentNodeIsActive;
    private GameBoostStatus _gameBoostStatus;
    private Coroutine _dynamicUpdateRoutine;
    /// <summary>
    /// Animator trigger hashes built in Init from Enum.GetNames; SetTrigger indexes this array with
    /// the boost type cast to int.
    /// </summary>
    private int[] _boostTypeAnimParams = { };
    /// <summary>
    /// One half-second delay object reused by every loop of UpdateDynamicDescription instead of
    /// creating a new WaitForSeconds on each pass.
    /// </summary>
    private YieldInstruction waitTime = new WaitForSeconds(.5f);

    public ResearchDetailSceneModel SceneModel {
        get { return _researchModel; }
    }

    public List<StaffCategory> StaffCategoryNeeded {
        get { return _staffCategoryNeeded; }
    }

    public List<TrainingItemTypes> StaffStatNeeded {
        get { return _staffStatNeeded; }
    }

    /// <summary>
    /// Every other method here reads the node status, node data and leveled node set up in this
    /// method, so it must be called first.
    /// </summary>
    public void Init(ResearchDetailsSceneController controller, ResearchDetailSceneModel researchModel) {
        _researchController = controller;
        _researchModel = researchModel;
        // A missing id only logs an error; _researchNodeStatus is then left null and the whole
        // setup block below is skipped.
        if (!Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValue(researchModel.nodeId,
            out _researchNodeStatus)) {
            GameLog.LogError(string.Format("Research node with id: {0} not found.", researchModel.nodeId));
        }
        if (_researchNodeStatus != null) {
            _researchNodeData = _researchNodeStatus.researchNodeData;

            // Supplies the level-scaled figures used for display: boost percent and time, staff
            // energy, skill level and resource amounts.
            _leveledResearchNode = new LeveledResearchNode(_researchNodeData.Entryid);
            for (int index = 0; index < _researchNodeStatus.staffNeeded.Count; index++) {
                _staffCategoryNeeded.Add(_researchNodeStatus.staffNeeded[index].category);
                _staffStatNeeded.Add(_researchNodeStatus.staffNeeded[index].skill);
            }

            // Fetching Topic Data
            if (!Singleton<ResearchTopicManager>.Instance.ProcessingTopics.TryGetValue(_researchNodeData.Topicid,
                    out _topicData)) {
                // No processing topic record exists yet, so one is created and saved in the local
                // profile; its treeLevel chooses the boost below.
                _topicData = new ProfileResearchTopicData(_researchNodeData.Topicid);
                Singleton<ProfileManager>.Instance.LocalProfileData.saveResearchTopicProfileData(_researchNodeData.Topicid, _topicData);
            }

            if (!Singleton<ResearchNodeManager>.Instance.ProcessingResearch.TryGetValue(_researchNodeStatus.id,
                    out _activeResearchData)) {
                // Likewise creates and saves a node record, so the start button and the staff
                // controller receive the same instance.
                _activeResearchData = new ProfileResearchNodeData(_researchNodeStatus);
                Singleton<ProfileManager>.Instance.LocalProfileData.saveResearchNodeProfileData(_researchNodeStatus.id, _activeResearchData);
            }

            _currentNodeIsActive = Singleton<ResearchNodeManager>.Instance.IsResearchNodeActive(_researchNodeStatus.id);

            string lBoostId = _researchNodeStatus.researchNodeData.Boostid;
            // A boost that is already running shows its live status; otherwise the boost
            // definition is looked up for the topic's tree level.
            if (Singleton<GameBoostsManager>.Instance.IsBoostActive(lBoostId))
            {
                _gameBoostStatus = Singleton<GameBoostsManager>.Instance.GetActiveGameBoostStatus(lBoostId);
            }
            else
            {
                _gameBoostStatus = Singleton<GameBoostsManager>.Instance.GetGameBoostById(lBoostId,
                _topicData.treeLevel);
            }
        }

        if (null != _startButton) {
            _startButton.Init(this,_activeResearchData, _researchNodeStatus, controller);
        } else {
            GameLog.LogError("Missing ResearchNodeStartButtonLogic component assignation. Script won't work properly!");
        }

        // One hash per boost type name, so a trigger can be fired without hashing its string again
        // on each call.
        string[] boostParam = Enum.GetNames(typeof(GameBoostType));
        _boostTypeAnimParams = new int[boostParam.Length];
        for (int i = 0; i < boostParam.Length; i++) {
            _boostTypeAnimParams[i] = Animator.StringToHash(boostParam[i]);
        }

        // Static texts are filled once before the first periodic pass. The coroutine handle is
        // kept so ContinueDynamicUpdate can stop and restart it.
        UpdateStaticDescription();
        _dynamicUpdateRoutine = StartCoroutine(UpdateDynamicDescription());
		// Redraws the reward colour, icon and amount when a campaign ends, because the campaign
		// bonus affects all three.
		Singleton<ConsumableManager>.Instance.campaignEndAction += SetRewardWithBonuses;

        // Step 1 or 2 means a sequence was started but not finished, so it resumes without a
        // request. Step 0, or 3 and above, starts it only when the model asks.
        int step = Singleton<ProfileManager>.Instance.LocalProfileData.SeenResearchDetailsHighlightSequence;
        bool continuationSequence = step > 0 && step < 3;
        if (_researchModel.RequestTutorialHighlightSequence || continuationSequence) {
            StartCoroutine(TutorialHighlightSequence());
        }
    }

    private IEnumerator TutorialHighlightSequence() {
        // Slots are highlighted only at step 0 or 1; at step 2 the sequence goes straight to
        // waiting for the start button. Setting the step to 1 makes a visit that is left part-way
        // through resume here.
        if (Singleton<ProfileManager>.Instance.LocalProfileData.SeenResearchDetailsHighlightSequence <= 1) {
            Singleton<ProfileManager>.Instance.LocalProfileData.SeenResearchDetailsHighlightSequence = 1;
            StaffSlotController[] researchers = _researchStaffController.GetComponentsInChildren<StaffSlotController>();

            for (int index = 0; researchers != null && index < researchers.Length; ++index) {
                ButtonHighlightController _highLight = researchers[index].GetComponent<ButtonHighlightController>();
                SingleTouchButton _btnComponent = researchers[index].GetComponent<SingleTouchButton>();

                if (null != _highLight && null != _highLight.HighlightObject) {
                    _highLight.HighlightObject.SetActive(true);
                    // Tapping a highlighted slot sets the step to 2 and hides only that slot's
                    // highlight; the other slots stay lit.
                    _btnComponent.onClick.AddListener(() => {
                        Singleton<ProfileManager>.Instance.LocalProfileData.SeenResearchDetailsHighlightSequence = 2;
                        _highLight.HighlightObject.SetActive(false);
                    });
                }
            }
        }

        // Polls once per frame until the manager reports the node can start, so the start button
        // is highlighted only after that point.
        while(!Singleton<ResearchNodeManager>.Instance.CanStartResearch(_researchNodeData)) {
            yield return null;
        }

        ButtonHighlightController startHighLight = _startButton.GetComponent<ButtonHighlightController>();
        SingleTouchButton startBtn = _startButton.GetComponent<SingleTouchButton>();
        if (null != startHighLight && null != startHighLight.HighlightObject) {
            startHighLight.HighlightObject.SetActive(true);
            // Tapping start sets the step to 3, which stops the sequence from starting again
            // unless the model requests it.
            startBtn.onClick.AddListener(() => {
                Singleton<ProfileManager>.Instance.LocalProfileData.SeenResearchDetailsHighlightSequence = 3;
                startHighLight.HighlightObject.SetActive(false);
            });
        }
        
        yield break;
    }

    private IEnumerator UpdateDynamicDescription() {
        while (true) {
            UpdateResearchNodeRequirementStatus();
            yield return waitTime;
        }
    }

    /// <summary>
    /// True stops the periodic refresh and false restarts it. The null checks turn a repeat of the
    /// current state into a no-op, so two refresh coroutines never run at once.
    /// </summary>
    public void ContinueDynamicUpdate(bool stop) {
        if (stop && _dynamicUpdateRoutine != null) {
            StopCoroutine(_dynamicUpdateRoutine);
            _dynamicUpdateRoutine = null;
        } else if (!stop && _dynamicUpdateRoutine == null) {
            _dynamicUpdateRoutine = StartCoroutine(UpdateDynamicDescription());
        }
    }

    public void UpdateStaticDescription() {
        _researchTitle.text = I2.Loc.ScriptLocalization.Get(_researchNodeStatus.researchNodeData.Title);
        _researchDescription.text = I2.Loc.ScriptLocalization.Get(_researchNodeStatus.researchNodeData.Description);

        SetRewardWithBonuses();

        // Hidden when the node needs no staff, but still initialised below.
        _researchStaffController.gameObject.SetActive(_researchNodeStatus.staffNeeded.Count > 0);

        // The last argument tells the controller whether the node is still InList, not yet
        // started. The passed callback lets it ask for an immediate requirement recheck.
        _researchStaffController.Init(this,
            _researchNodeStatus,
            _researchModel.sceneController,
            UpdateResearchNodeRequirementStatus,
            _activeResearchData,
            _researchNodeStatus.researchNodeState == ResearchNodeStates.InList);

        UpdateStaffRequirements();

        if (_gameBoostStatus.boostData != null) {
            GameBoostsDataEntriesData lBoostData = _gameBoostStatus.boostData;
            _boostDescription.text = I2.Loc.ScriptLocalization.Get(lBoostData.Desc);
            _boostTitle.text = I2.Loc.ScriptLocalization.Get(lBoostData.Name);
            if (_boostIcons.Length >= 3) {
                _boostIcon.sprite = _boostIcons[(int) lBoostData.GAMEBOOSTTYPE];
            }

            // The 0% format multiplies by 100 and rounds to a whole number, so 0.25 shows "25%"
            // and 0.125 shows "13%".
            _boostPercentage.text = string.Format("{0:0%}", _leveledResearchNode.GameBoostPercent());
            // GameBoostTime is read as minutes; 90 becomes a 1h30m span before formatting.
            Constants.formatTimeAndSetText(_boostTime, TimeSpan.FromMinutes(_leveledResearchNode.GameBoostTime()), false);
            if(null != _canvasBoostAnimator) {
                 _canvasBoostAnimator.SetTrigger(_boostTypeAnimParams[(int) lBoostData.GAMEBOOSTTYPE]);
            }
        }

        if (null != _resourceController) {
            _resourceController.Init(this, _leveledResearchNode.ResourceAmountRequired());
        }
    }

    public void SetRewardWithBonuses(){
        // During a campaign effect the amount uses the boost colour, text effect and icon;
        // otherwise plain white with both hidden.
        if(Singleton<ConsumableManager>.Instance.IsCampaignEffectActive()){
            _rewardAmount.color = Singleton<ConsumableManager>.Instance.ReputationBoostTextColor;
            _reputationBoostTextEffect.enabled = true;   
            _reputationBoostIcon.SetActive(true);
        } else {
             _rewardAmount.color = Color.white;
            _reputationBoostTextEffect.enabled = false;
            _reputationBoostIcon.SetActive(false);
        }
        _rewardAmount.text = Constants.GetCultureLocalizedAmount(Singleton<ResearchNodeManager>.Instance.GetReputationRewardForNode(_researchNodeStatus.researchNodeData));
    }

    public void UpdateStaffRequirements() {
        // Both flags also need the node to have been active when Init ran; if it wasn't, both stay
        // false whatever its state is now.
        bool researchInProgress = _currentNodeIsActive && _researchNodeStatus.researchNodeState == ResearchNodeStates.Processing;
        bool researchFinished = _currentNodeIsActive && _researchNodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize;

        _researchStaffController.RefreshStaffRequirements(
            researchInProgress,
            researchFinished,
            _leveledResearchNode.StaffEnergyRequired(),
            _researchNodeData.Staffskillrequired,
            _leveledResearchNode.StaffSkillLevel());
    }

    /// <summary>
    /// While research is running or waiting for its prize, every marker shows success whatever the
    /// fulfilled flags say; otherwise each pair shows exactly one of success or failed.
    /// </summary>
    private void SetResearchNodeRequirementStatus(bool staffFulfilled, bool resourcesFulfilled, bool researchInProgress, bool researchFinished, int[] mDataEnergyRequired, string[] mDataStaffStat, int[] mDataStaffStatLevel) {
        _researchStaffController.RefreshStaffRequirements(researchInProgress, researchFinished, mDataEnergyRequired, mDataStaffStat, mDataStaffStatLevel);

        if (!researchFinished && !researchInProgress) {
            _staffRequirementSuccess.gameObject.SetActive(staffFulfilled);
            _staffRequirementFailed.gameObject.SetActive(!staffFulfilled);
            _resourcesRequirementSuccess.gameObject.SetActive(resourcesFulfilled);
            _resourcesRequirementFailed.gameObject.SetActive(!resourcesFulfilled);
        } else {
            _staffRequirementSuccess.gameObject.SetActive(true);
            _staffRequirementFailed.gameObject.SetActive(false);
            _resourcesRequirementSuccess.gameObject.SetActive(true);
            _resourcesRequirementFailed.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The sufficiency checks run before CheckResearchCompletion, and the status is read again
    /// after it, so the state flags reflect any completion since the previous pass.
    /// </summary>
    public void UpdateResearchNodeRequirementStatus() {
        bool canStartResearchNode = true;

        bool staffFulfilled = Singleton<ResearchNodeManager>.Instance.HasStaffAndEnergy(_activeResearchData);
        bool resourcesFulfilled = Singleton<ResearchNodeManager>.Instance.HasEnoughResources(_researchNodeData);
        bool currencyFulfilled = Singleton<ResearchNodeManager>.Instance.HasEnoughCurrency(_researchNodeData);

        Singleton<ResearchNodeManager>.Instance.CheckResearchCompletion();
        // Reads the status again by id so that a state change made by the completion check is seen
        // below.
        _researchNodeStatus = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus[_researchNodeStatus.id];

        bool researchInProgress = IsCurrentResearchInProgress();
        bool researchFinished = IsCurrentResearchCompleted();
        bool researchInList = _researchNodeStatus.researchNodeState == ResearchNodeStates.InList;
        bool researchLocked = _researchNodeStatus.researchNodeState == ResearchNodeStates.Dormant;
        bool researchDone = _researchNodeStatus.researchNodeState == ResearchNodeStates.Completed;

        // Only an InList node is judged on staff, resources and currency. Dormant, Processing,
        // CompletedWaitPrize and Completed disable the button. Any other state enables it and
        // reports every requirement as met. Example: a Processing node disables the button, and
        // SetResearchNodeRequirementStatus then shows all markers as success.
        if (researchInList) {
            if (!staffFulfilled || !resourcesFulfilled || !currencyFulfilled) {
                canStartResearchNode = false;
            }
        } else {
            if (researchLocked || researchInProgress || researchFinished || researchDone) {
                canStartResearchNode = false;
            } else {
                staffFulfilled = true;
                resourcesFulfilled = true;
                currencyFulfilled = true;
            }
        }

        _startButton.UpdateButtonState(canStartResearchNode);
        SetResearchNodeRequirementStatus(staffFulfilled, resourcesFulfilled, researchInProgress, researchFinished, _leveledResearchNode.StaffEnergyRequired(), _researchNodeData.Staffskillrequired,_leveledResearchNode.StaffSkillLevel());
    }

    /// <summary>
    /// The null checks make this false before Init has found a node, instead of throwing.
    /// </summary>
    private bool IsCurrentResearchInProgress() {
        return _researchNodeData != null && _researchNodeStatus != null && _researchNodeStatus.researchNodeState == ResearchNodeStates.Processing;
    }

    private bool IsCurrentResearchCompleted() {
        return _researchNodeData != null && _researchNodeStatus != null && _researchNodeStatus.researchNodeState == ResearchNodeStates.CompletedWaitPrize;
    }

    /// <summary>
    /// Leaving the screen is handled by the scene controller passed to Init.
    /// </summary>
    public void OnBackButton() {
        _researchController.OnBackTransition();
    }
}
