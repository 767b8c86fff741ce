/*
 * Drives one node of a research tree screen. Initialize binds the item to a node status and its
 * topic, fills either the reward layout or the research layout, and picks the visual state. A
 * parent item then calls ConnectNode for each child; this snaps the child onto the parent's branch
 * point, records the child by direction, and starts that branch's animator. When a branch
 * animation nears its end, the state-machine handler calls
 * TriggerUnlockAnimationForChildUsingConnection to play the child's unlock. Clicks either open the
 * detail scene or claim the tree reward. Initialize must run before ConnectNode, because
 * _childNodes is only created for non-reward nodes there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Runs in the editor too, which is why ResetConnections and SetGreyoutState check
/// Application.isPlaying. Outside play mode they skip the animator calls and reuse the existing
/// material instead of cloning it.
/// </summary>
[ExecuteInEditMode]
public class ResearchTreeItem : MonoBehaviour
{

    #region Serialized

    [Header("Research Info UI")]
    [SerializeField]
    private Text _titleLabel;
    [SerializeField]
    private GameObject[] _requiredResourceIcons;
    [SerializeField]
    private Text _requiredStaffMembersAmount;

    [Header("GameBoost Info UI")]
    [SerializeField]
    private Text _boostDuration;
    [SerializeField]
    private Text _boostIncreasePercent;
    [SerializeField]
    private Image _boostIconContainer;
    [SerializeField]
    private Sprite[] _boostIcons;

    [Header("Reward UI")]
    [SerializeField]
    private Image _rewardSpriteContainer;
    [SerializeField]
    private Text _rewardAmountLabel;
    [SerializeField]
    private MissionRewardSpriteConfig _rewardSpriteConfig;

    [Header("Node Configuration")]
    [SerializeField]
    private ResearchNodeStates _nodeState;
    /// <summary>
    /// Holds the combined flags of every branch currently shown. SetActiveConnection ORs new
    /// branches in, and ResetConnections clears it back to None.
    /// </summary>
    [SerializeField, EnumFlag]
    private NodeBranchConfiguration _nodeDirections;
    /// <summary>
    /// Overwritten in Initialize. It records whether the node was LockedByPath before that state
    /// was remapped, and UpdateTreeNodeState uses it to grey the node out.
    /// </summary>
    [SerializeField]
    private bool _isLockedByPath;
    [SerializeField]
    private NodeConnections _nodeConnections;
    [SerializeField]
    private NodeStatesConfig _nodeStatesContainer;

    #endregion Serialized

    /// <summary>
    /// Holds one child per branch direction. Dictionary.Add throws if a second child is connected
    /// in a direction that is already used.
    /// </summary>
    private Dictionary<NodeBranchConfiguration, ResearchTreeItem> _childNodes;
    private ResearchNodeStatus _researchNode;
    private ResearchTopicStatus _researchTopic;
    private HospitalMainViewController _hospitalMainView;
    private RectTransform _rectTransform;
    private NodeTreeRewardData _treeRewardData;
    private Action _goBackCb;
    /// <summary>
    /// Lets ClaimTreeRewards run its body at most once per item instance.
    /// </summary>
    private bool _alreadyClaimed;
    private ResearchTreeWindowSceneController _controller;

    #region Structures

    /// <summary>
    /// One branch of the node: the visual container that gets shown, plus the Transform a
    /// neighbouring node snaps to.
    /// </summary>
    [Serializable]
    struct NodeConfig
    {
        public GameObject container;
        public Transform connectionPoint;

        public void SetActive(bool state)
        {
            container.SetActive(state);
        }
    }

    [Serializable]
    struct NodeConnections
    {
        public Animator connectionsAnimator;
        public NodeConfig right;
        public NodeConfig bottom;
        public NodeConfig top;
        public NodeConfig bottomRight;
        public NodeConfig topRight;
        public NodeConfig left;

        /// <summary>
        /// The child is first moved onto the parent's point and then shifted by the gap between its
        /// pivot and its own opposite point. Example: the parent point is at (10,0) and the child's
        /// point sits 2 units left of its pivot. After the first move the child is at (10,0) with
        /// its point at (8,0). Adding (10,0)-(8,0) puts the child at (12,0), so its point lands on
        /// (10,0). This relies on the child's point moving together with the child's transform.
        /// </summary>
        public void ConnectNode(ResearchTreeItem child, NodeBranchConfiguration connectionPoint)
        {
            var connectionType = GetOppositeConnectionByType(connectionPoint);
            var parentConnectionConfig = GetConnectionPointByType(connectionPoint);
            var childConnectionConfig = child._nodeConnections.GetConnectionPointByType(connectionType);

            child.transform.position = parentConnectionConfig.position;
            child.transform.position += child.transform.position - childConnectionConfig.position;
        }

        public Transform GetConnectionPointByType(NodeBranchConfiguration connection)
        {
            return GetConnectionByType(connection).connectionPoint;
        }

        /// <summary>
        /// Values not listed, such as None or combined flags, return a default NodeConfig whose
        /// fields are null. SetActiveConnections checks for that null container and logs it.
        /// </summary>
        private NodeConfig GetConnectionByType(NodeBranchConfiguration config)
        {
            switch (config)
            {
                case NodeBranchConfiguration.Right:
                    return right;
                case NodeBranchConfiguration.Bottom:
                    return bottom;
                case NodeBranchConfiguration.Top:
                    return top;
                case NodeBranchConfiguration.BottomRight:
                    return bottomRight;
                case NodeBranchConfiguration.TopRight:
                    return topRight;
                case NodeBranchConfiguration.Left:
                    return left;
            }
            return new NodeConfig();
        }

        /// <summary>
        /// Every right-side branch (Right, TopRight, BottomRight) attaches to the child's Left
        /// point. Any other value, including Left itself, logs a warning and falls back to Left.
        /// </summary>
        private NodeBranchConfiguration GetOppositeConnectionByType(NodeBranchConfiguration config)
        {
            switch (config)
            {
                case NodeBranchConfiguration.Bottom:
                    return NodeBranchConfiguration.Top;
                case NodeBranchConfiguration.Top:
                    return NodeBranchConfiguration.Bottom;
                case NodeBranchConfiguration.Right:
                    return NodeBranchConfiguration.Left;
                case NodeBranchConfiguration.TopRight:
                    return NodeBranchConfiguration.Left;
                case NodeBranchConfiguration.BottomRight:
                    return NodeBranchConfiguration.Left;
                default:
                    GameLog.LogWarning("Unhandled opposite connection request " + config + ". Returning default state: " + NodeBranchConfiguration.Left);
                    return NodeBranchConfiguration.Left;
            }
        }

        /// <summary>
        /// GetFlags splits the combined value into single flags so each branch container is handled
        /// separately. This only switches branches on; ResetConnections is what switches them off.
        /// </summary>
        public void SetActiveConnections(NodeBranchConfiguration connections)
        {
            var flags = connections.GetFlags<NodeBranchConfiguration>();

            foreach (var connection in flags)
            {
                var connectionConfig = GetConnectionByType(connection);
                if (connectionConfig.container != null)
                {
                    connectionConfig.SetActive(true);
                }
                else
                {
                    GameLog.LogError("Unable to find config of type: " + connection);
                }
            }
        }


        /// <summary>
        /// The animator parameter is named after the enum value. The state value is a
        /// TreeConnectionState cast to int: 0 None, 1 RecentlyUnlocked, 2 Unlocked.
        /// </summary>
        public void AnimateConnection(NodeBranchConfiguration connection, int state)
        {
            connectionsAnimator.SetInteger(connection.ToString(), state);
        }

        public void AnimateDisconnection()
        {
            connectionsAnimator.SetTrigger("RightDissapear");
        }

        public void ResetConnections()
        {
            right.SetActive(false);
            bottom.SetActive(false);
            top.SetActive(false);
            topRight.SetActive(false);
            bottomRight.SetActive(false);

            // Animator parameters are only written in play mode; in edit mode only the containers
            // are hidden.
            if (Application.isPlaying)
            {
                connectionsAnimator.SetInteger(NodeBranchConfiguration.TopRight.ToString(), 0);
                connectionsAnimator.SetInteger(NodeBranchConfiguration.Top.ToString(), 0);
                connectionsAnimator.SetInteger(NodeBranchConfiguration.Right.ToString(), 0);
                connectionsAnimator.SetInteger(NodeBranchConfiguration.Bottom.ToString(), 0);
                connectionsAnimator.SetInteger(NodeBranchConfiguration.BottomRight.ToString(), 0);
            }
        }
    }

    /// <summary>
    /// Groups the canvas elements shown for each display state, plus the graphics that are greyed
    /// out when the node is locked by path.
    /// </summary>
    [Serializable]
    struct NodeStatesConfig
    {
        [SerializeField]
        private Animator statesAnimator;
        [SerializeField]
        private CanvasGroupConfig[] dormantState;
        [SerializeField]
        private CanvasGroupConfig[] inListState;
        [SerializeField]
        private CanvasGroupConfig[] CompletedState;
        [SerializeField]
        private CanvasGroupConfig[] lastNodeLocked;
        [SerializeField]
        private CanvasGroupConfig[] lastNodeAvailable;
        [SerializeField]
        private CanvasGroupConfig[] nodeUnlockedState;
        [SerializeField]
        private MaskableGraphic[] objectsToGreyoutOnCancelState;
        
        /// <summary>
        /// Created lazily on the first call to SetGreyoutState and then shared by every graphic in
        /// objectsToGreyoutOnCancelState.
        /// </summary>
        private Material greyoutMaterial;

        /// <summary>
        /// HideAll force-hides every group, then only the group that matches the state is turned
        /// on. The unlocked group also shows when the node is Completed or when treeCompleted is
        /// true. Example: InList with treeCompleted true shows both the inList group and the
        /// nodeUnlocked group.
        /// </summary>
        public void SetState(ResearchNodeStates state, bool treeCompleted)
        {
            HideAll();

            SetConfigState(dormantState, state == ResearchNodeStates.Dormant);
            SetConfigState(inListState, state == ResearchNodeStates.InList);
            SetConfigState(CompletedState, state == ResearchNodeStates.Completed);
            SetConfigState(lastNodeLocked, state == ResearchNodeStates.LastNodeLocked);
            SetConfigState(lastNodeAvailable, state == ResearchNodeStates.LastNodeAvailable);
            SetConfigState(nodeUnlockedState, state == ResearchNodeStates.Completed ? true : treeCompleted);
        }

        private void HideAll()
        {
            SetConfigState(dormantState, false, true);
            SetConfigState(inListState, false, true);
            SetConfigState(CompletedState, false, true);
            SetConfigState(lastNodeLocked, false, true);
            SetConfigState(lastNodeAvailable, false, true);
            SetConfigState(nodeUnlockedState, false, true);
        }

        /// <summary>
        /// In play mode the first graphic's material is cloned, so the grayscale change only
        /// affects this node. In edit mode that existing material is used directly. The shared
        /// material is then assigned to every listed graphic, and _GrayscaleAmount is set to 1 when
        /// greyed and 0 otherwise.
        /// </summary>
        public void SetGreyoutState(bool state)
        {
            if (objectsToGreyoutOnCancelState == null || objectsToGreyoutOnCancelState.Length == 0)
            {
                return;
            }

            if (greyoutMaterial == null)
            {
                if (!Application.isPlaying)
                {
                    greyoutMaterial = objectsToGreyoutOnCancelState[0].material;
                }
                else
                {
                    greyoutMaterial = new Material(objectsToGreyoutOnCancelState[0].material);
                }
                foreach (var item in objectsToGreyoutOnCancelState)
                {
                    item.material = greyoutMaterial;
                }
            }
            
            greyoutMaterial.SetFloat("_GrayscaleAmount", state == false ? 0 : 1);
        }

        /// <summary>
        /// Without force, a request to hide leaves items that are already active visible. That is
        /// why HideAll passes force, so it can actually clear them.
        /// </summary>
        private void SetConfigState(CanvasGroupConfig[] items, bool state, bool force = false)
        {
            if (items == null || items.Length == 0)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item.IsActive && state == false && force == false)
                {
                    continue;
                }
                item.SetActive(state);
            }
        }

        /// <summary>
        /// For InList, the node is shown Dormant at once and the InList trigger fires. After half a
        /// second, the callback and SetState apply InList. For LastNodeAvailable, the callback runs
        /// first and the trigger fires a quarter second later. Any other state does nothing.
        /// </summary>
        public IEnumerator WaitAndSetState(ResearchNodeStates state, bool treeCompleted, Action<ResearchNodeStates> changeTreeNodeState)
        {
            switch (state)
            {
                case ResearchNodeStates.InList:
                    changeTreeNodeState(ResearchNodeStates.Dormant);
                    statesAnimator.SetTrigger(state.ToString());
                    yield return new WaitForSeconds(0.5f);
                    changeTreeNodeState(state);
                    SetState(state, treeCompleted);
                    break;
                case ResearchNodeStates.LastNodeAvailable:
                    changeTreeNodeState(state);
                    yield return new WaitForSeconds(0.25f);
                    statesAnimator.SetTrigger(state.ToString());
                    break;
            }
        }
    }

    /// <summary>
    /// Cast to int and passed to the branch animator by AnimateConnection.
    /// </summary>
    enum TreeConnectionState
    {
        None,
        RecentlyUnlocked,
        Unlocked,
    }

    /// <summary>
    /// Reward resolved for a reward node. A Type of Max marks invalid data, which ClaimTreeRewards
    /// refuses. Amount stays a string for the sprite lookup and the reward grant, while
    /// NumericAmount feeds the label.
    /// </summary>
    struct NodeTreeRewardData
    {
        public MissionRewardType Type;
        public string Amount;
        public int NumericAmount;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set in Initialize. It chooses between the reward layout and the research layout, and decides
    /// how LockedByPath is remapped.
    /// </summary>
    public bool IsRewardNode { get; private set; }

    public ResearchNodeStatus NodeStatus
    {
        get
        {
            return _researchNode;
        }
    }

    #endregion

    #region Auxiliary methods

    /// <summary>
    /// The order of steps matters. IsRewardNode must be set before SetInMemoryStateForItem reads
    /// it. _researchTopic must be set before ConfigNodeVisualization, which reads it through
    /// CanShowTreeCompletedState. The topic lookup can yield no entry, a case the code handles
    /// where it reads it.
    /// </summary>
    public void Initialize(ResearchTreeWindowSceneController controller, ResearchNodeStatus researchNode, HospitalMainViewController hospitalMainView, bool isRewardNode, Action goBackCb)
    {
        _researchNode = researchNode;
        IsRewardNode = isRewardNode;
        _isLockedByPath = _researchNode.researchNodeState == ResearchNodeStates.LockedByPath;
        _controller = controller;
        _researchTopic = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(_researchNode.researchNodeData.Topicid);

        SetInMemoryStateForItem(_researchNode.researchNodeState);
        ConfigNodeVisualization();

        _hospitalMainView = hospitalMainView;
        _goBackCb = goBackCb;

        if (isRewardNode)
        {
            FetchRewardData();

            _rewardSpriteContainer.sprite = _rewardSpriteConfig.GetSpriteForRewardType(_treeRewardData.Type, _treeRewardData.Amount);
            _rewardAmountLabel.text = Constants.GetCultureLocalizedAmount(_treeRewardData.NumericAmount);
        }
        else
        {
            _titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(_researchNode.researchNodeData.Title);

            if (!string.IsNullOrEmpty(researchNode.researchNodeData.Boostid))
            {
                // The boost is looked up at the topic's tree level, or at level 1 when no topic
                // was found.
                var gameBoost = Singleton<GameBoostsManager>.Instance.GetGameBoostById(researchNode.researchNodeData.Boostid, _researchTopic != null ? _researchTopic.treeLevel : 1);
                _boostDuration.text = Constants.formatTime(System.TimeSpan.FromMinutes(gameBoost.localTimeSpan), true);
                // The "0%" format turns a multiplier into a whole percent; for example 0.25
                // becomes "25%".
                _boostIncreasePercent.text = string.Format("{0:0%}", gameBoost.localEffectMultiplier);
                // The icon array is indexed by the boost type's integer value, so its order must
                // follow that enum.
                _boostIconContainer.sprite = _boostIcons[(int)gameBoost.boostData.GAMEBOOSTTYPE];
            }

            // The loop runs over the required-amount array, so _requiredResourceIcons needs at
            // least that many entries. An icon is shown only when its resource amount is above
            // zero.
            for (int i = 0, length = _researchNode.researchNodeData.Resourceamountrequired.Length; i < length; i++)
            {
                var requiredAmount = _researchNode.researchNodeData.Resourceamountrequired[i];
                _requiredResourceIcons[i].SetActive(requiredAmount > 0);
            }

            _requiredStaffMembersAmount.text = researchNode.researchNodeData.Staff.Length.ToString();

            // Created only once, so calling Initialize again keeps the children that were already
            // recorded.
            if (_childNodes == null)
            {
                _childNodes = new Dictionary<NodeBranchConfiguration, ResearchTreeItem>();
            }

            // For this one entry id, a god box is requested. Its callback opens the detail scene
            // with the tutorial highlight sequence turned on.
            if (_researchNode != null && _researchNode.researchNodeData.Entryid == "008.001")
            {
                
                Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.ResearchNode, string.Empty, () =>
                {
                    ResearchDetailSceneModel model = new ResearchDetailSceneModel();
                    model.sceneIndex = SceneIndexEnum.MedicalResearchTreeDetailScene;
                    model.nodeId = _researchNode.researchNodeData.Entryid;
                    model.sceneController = _hospitalMainView;
                    model.RequestTutorialHighlightSequence = true;
                    this.StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(model, addToStack: false, animateTransition: false));
                });
            }
        }
    }

    /// <summary>
    /// The reward is keyed by the node's first dependency, its parent. Its position in the topic's
    /// Endnodeids picks matching entries from Rewardtypes and Rewardamounts. Example: if Endnodeids
    /// is [A,B] and the parent is B, the index is 1 and Rewardtypes[1] and Rewardamounts[1] are
    /// used. If either array is too short, Type becomes Max or Amount becomes "-1", and Type is
    /// forced to Max with an error logged.
    /// </summary>
    private void FetchRewardData()
    {
        if (_researchTopic == null)
        {
            GameLog.LogError(string.Format("Unable to give rewards because there is no topic info related to topic id: {0}" , _researchNode.researchNodeData.Topicid));
            return;
        }
        var index = Array.IndexOf(_researchTopic.researchTopicData.Endnodeids, _researchNode.researchNodeData.Nodedependencyid[0]);

        if (index == -1)
        {
            GameLog.LogError(string.Format("Unable to give rewards because end node id {0} wasn't found in research topic definition {1}", _researchNode.researchNodeData.Nodedependencyid[0], _researchTopic.id));
            return;
        }

        _treeRewardData.Type = _researchTopic.researchTopicData.Rewardtypes.Length <= index ? MissionRewardType.Max : Constants.ParseEnum<MissionRewardType>(_researchTopic.researchTopicData.Rewardtypes[index]);
        _treeRewardData.Amount = _researchTopic.researchTopicData.Rewardamounts.Length <= index ? (-1).ToString() : _researchTopic.researchTopicData.Rewardamounts[index];
        // Parsed before the validity check, so this value is computed even when the data then
        // proves invalid.
        _treeRewardData.NumericAmount = MissionManager.ParseRewardAmount(_treeRewardData.Type, _treeRewardData.Amount);

        if (_treeRewardData.Type == MissionRewardType.Max || _treeRewardData.Amount == "-1")
        {
            _treeRewardData.Type = MissionRewardType.Max;
            GameLog.LogError(string.Format("Unable to fetch data for reward. Invalid data found. Parent: {0}", _researchNode.researchNodeData.Nodedependencyid[0]));
        }
    }

    private bool IsLastNodeState
    {
        get
        {
            return _nodeState == ResearchNodeStates.LastNodeAvailable || _nodeState == ResearchNodeStates.LastNodeLocked;
        }
    }

    /// <summary>
    /// True only when tree level-up is off and the topic exists and has been reset.
    /// </summary>
    private bool CanShowTreeCompletedState
    {
        get
        {
            return Singleton<ResearchTopicManager>.Instance.TreeLevelUpEnabled == false && _researchTopic != null && _researchTopic.HasBeenReset;
        }
    }

    /// <summary>
    /// A recently unlocked node that is neither root nor last is shown Dormant at first. The
    /// parent's branch animation later reveals it through
    /// TriggerUnlockAnimationForChildUsingConnection. Every other node shows its stored state
    /// directly.
    /// </summary>
    private void ConfigNodeVisualization()
    {
        if (!IsLastNodeState && Singleton<ResearchNodeManager>.Instance.HasTreeNodeBeenRecentlyUnlocked(_researchNode.id) && !_researchNode.IsRoot)
        {
            UpdateTreeNodeState(ResearchNodeStates.Dormant);
        }
        else
        {
            UpdateTreeNodeState(_nodeState);
        }
    }

    /// <summary>
    /// LockedByPath has no display of its own. Reward nodes show LastNodeLocked, other nodes show
    /// InList, and the greyout set from _isLockedByPath marks the lock.
    /// </summary>
    private void SetInMemoryStateForItem(ResearchNodeStates newNodeState)
    {
        if (newNodeState != ResearchNodeStates.LockedByPath)
        {
            _nodeState = newNodeState;
            return;
        }
        if (IsRewardNode)
        {
            _nodeState = ResearchNodeStates.LastNodeLocked;
        }
        else
        {
            _nodeState = ResearchNodeStates.InList;
        }
    }

    /// <summary>
    /// Also passed as the callback to WaitAndSetState, so animated state changes end up here as
    /// well.
    /// </summary>
    private void UpdateTreeNodeState(ResearchNodeStates newNodeState)
    {
        _nodeState = newNodeState;

        _nodeStatesContainer.SetState(_nodeState, CanShowTreeCompletedState);
        _nodeStatesContainer.SetGreyoutState(_isLockedByPath);
    }

    /// <summary>
    /// Called on the parent. The child's first Nodebranchconfiguration entry picks the direction.
    /// The branch animates as unlocked only when this node's research has ended and the child lies
    /// on the current unlocked path; it counts as RecentlyUnlocked if the manager still flags the
    /// child.
    /// </summary>
    public void ConnectNode(ResearchTreeItem child)
    {
        var connectionPoint = child.NodeStatus.researchNodeData.Nodebranchconfiguration[0].GetParsedEnumValue<NodeBranchConfiguration>();

        _nodeConnections.ConnectNode(child, connectionPoint);
        _childNodes.Add(connectionPoint, child);
        
        TreeConnectionState state;

        if(NodeStatus.IsResearchEnded && child.NodeStatus.IsPartOfCurrentUnlockedPath)
        {
            state = Singleton<ResearchNodeManager>.Instance.HasTreeNodeBeenRecentlyUnlocked(child.NodeStatus.id) ? TreeConnectionState.RecentlyUnlocked : TreeConnectionState.Unlocked;
        }
        else
        {
            state = TreeConnectionState.None;
        }

        _nodeConnections.AnimateConnection(connectionPoint, (int)state);
    }

    /// <summary>
    /// Flags accumulate, so the existing branches stay active while the new one is added.
    /// </summary>
    public void SetActiveConnection(NodeBranchConfiguration childConnection)
    {
        _nodeDirections = _nodeDirections.SetFlags(childConnection);
        _nodeConnections.SetActiveConnections(_nodeDirections);
    }

    /// <summary>
    /// Called by ResearchTreeNodeConnectionStateHandler when a branch animation nears its end.
    /// Last-node children are skipped. The coroutine runs on the ResearchNodeManager instance
    /// rather than on this item.
    /// </summary>
    internal void TriggerUnlockAnimationForChildUsingConnection(NodeBranchConfiguration branchConnection)
    {
        var child = _childNodes.TryGetValueWithDefaultReturn(branchConnection);

        if (child != null && !child.IsLastNodeState)
        {
            Singleton<ResearchNodeManager>.Instance.StartCoroutine(child._nodeStatesContainer.WaitAndSetState(ResearchNodeStates.InList, CanShowTreeCompletedState, child.UpdateTreeNodeState));
        }
    }

    public void ResetConnections()
    {
        _nodeDirections = NodeBranchConfiguration.None;
        _nodeConnections.ResetConnections();
    }

    public void LeafNodeRewardDisconnection()
    {
        _nodeConnections.AnimateDisconnection();
    }

    /// <summary>
    /// The RectTransform is looked up once and then cached.
    /// </summary>
    public Vector2 GetSize()
    {
        if (!_rectTransform)
        {
            _rectTransform = GetComponent<RectTransform>();
        }
        return _rectTransform.sizeDelta;
    }

    #endregion

    #region Event handling Methods - Callbacks

    /// <summary>
    /// Uses the stored researchNodeState, not the remapped _nodeState; any state not listed here
    /// ignores the click.
    /// </summary>
    public void OnClick()
    {
        switch (_researchNode.researchNodeState)
        {
            case ResearchNodeStates.InList:
            case ResearchNodeStates.CompletedWaitPrize:
                OpenResearchDetailsWindow();
                break;
            case ResearchNodeStates.LastNodeAvailable:
                ClaimTreeRewards();
                break;
        }
    }

    private void OpenResearchDetailsWindow()
    {
        ResearchDetailSceneModel model = new ResearchDetailSceneModel();
        model.sceneIndex = SceneIndexEnum.MedicalResearchTreeDetailScene;
        model.nodeId = _researchNode.researchNodeData.Entryid;
        model.sceneController = _hospitalMainView;

        this.StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(model, addToStack: false, animateTransition: false));
    }

    /// <summary>
    /// Steps in order: mark the parent's processing record as claimed, and start the
    /// LastNodeAvailable animation. Next, either level up the tree, or reset it once all end nodes
    /// are completed and all their rewards claimed; both paths then go back. Finally, grant the
    /// reward, play the parent leaf's disconnection, and set the claimed flag.
    /// </summary>
    private void ClaimTreeRewards()
    {
        if (_alreadyClaimed)
        {
            return;
        }

        if (_treeRewardData.Type == MissionRewardType.Max)
        {
            GameLog.LogError(string.Format("Unable to claim invalid tree node. Parent: {0}", _researchNode.researchNodeData.Nodedependencyid[0]));
            return;
        }

        var parentNodeId = _researchNode.researchNodeData.Nodedependencyid[0];
        ProfileResearchNodeData researchData = Singleton<ResearchNodeManager>.Instance.ProcessingResearch.TryGetValueWithDefaultReturn(parentNodeId);

        // Written before the all-rewards-claimed check below runs.
        researchData.lastNodeRewardClaimed = true;

        this.StartCoroutine(_nodeStatesContainer.WaitAndSetState(ResearchNodeStates.LastNodeAvailable, CanShowTreeCompletedState, UpdateTreeNodeState));

        if (Singleton<ResearchTopicManager>.Instance.TreeLevelUpEnabled == false)
        {
            var topicId = _researchNode.researchNodeData.Topicid;
            if (Singleton<ResearchTopicManager>.Instance.AreAllEndNodesCompleted(topicId) && Singleton<ResearchTopicManager>.Instance.AreAllEndNodeRewardsClaimedForTopic(topicId))
            {
                Singleton<ResearchTopicManager>.Instance.ResetCompleteTree(_researchNode.researchNodeData.Topicid);
   
				_goBackCb.Invoke();             
            }
        }
        else
        {
            Singleton<ResearchTopicManager>.Instance.LevelUpTree(_researchNode.researchNodeData.Topicid);

            _goBackCb.Invoke();            
        }
		
		Singleton<MissionManager>.Instance.GiveResearchTreeLevelUpReward(_treeRewardData.Type, _treeRewardData.Amount, NodeStatus.researchNodeData.Topicid, NodeStatus.id);

        // The parent leaf item is found by id in the controller's item map so its branch can play
        // the disappear animation.
        var leafNode = _controller.ResearchTreeItems.TryGetValueWithDefaultReturn(parentNodeId);
        leafNode.LeafNodeRewardDisconnection();

        _alreadyClaimed = true;
    }

    #endregion
}
