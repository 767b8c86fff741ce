/*
 * Shows the research tree for one topic. From the topic's root node it recursively clones a
 * template item for each child, links and positions it, and widens the scroll container. It adds a
 * reward end-branch item after each leaf when that is allowed. Then it switches on connection
 * lines from every item's dependency list. A loading overlay covers the scene during this build.
 * Afterwards the tree's recently-unlocked marks are cleared, and the controller subscribes to tree
 * updates, which re-initialize every item for this topic. The back callback given to each item
 * unsubscribes, locks further updates, and calls OnBackTransition 1.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ResearchTreeWindowSceneController : SceneController
{
    [SerializeField] private Text _titleLabel;
    [SerializeField] private RectTransform _treeContainer;
    /// <summary>
    /// Extra width kept to the right of the right-most node's edge.
    /// </summary>
    [SerializeField] private float _xPadding;
    /// <summary>
    /// Scene-placed item that becomes the root node and the first source for clones.
    /// </summary>
    [SerializeField] private ResearchTreeItem _firstNode;

    [SerializeField] private Animator sceneIntroAnimator;
    [SerializeField] private CustomSFXController backTransitionClickSfx;

    [SerializeField] private CanvasGroup loadingBg;

    private ResearchTreeWindowSceneModel _MySceneModel;
    /// <summary>
    /// Keyed by node id. It also holds the synthetic "_price" end-branch items, which are not in
    /// the node manager.
    /// </summary>
    private Dictionary<string, ResearchTreeItem> _researchTreeItems;
    /// <summary>
    /// Set once the back transition starts. After that, tree-update refreshes and
    /// GoingToBackTransition do nothing.
    /// </summary>
    private bool _backTransitionLocked;

    public Dictionary<string, ResearchTreeItem> ResearchTreeItems
    {
        get { return _researchTreeItems; }
    }

    /// <summary>
    /// Width only grows and height is left alone. position.x is treated as the node's centre.
    /// Example: a node at x=500 with width 200 and padding 50 needs 500+100+50=650, so a 600
    /// container becomes 650 and a 700 one stays 700.
    /// </summary>
    private void IncreaseContainerSize(Vector3 position, Vector2 size)
    {
        Vector2 currentSize = _treeContainer.sizeDelta;
        currentSize.x = Mathf.Max(currentSize.x, position.x + size.x * 0.5f + _xPadding);
        _treeContainer.sizeDelta = currentSize;
    }

    public override IEnumerator InitSequence(SceneModel sceneModel)
    {
        // Raised before building so the half-built tree is hidden and cannot be clicked. It is
        // lowered at the end of the sequence.
        loadingBg.interactable = true;
        loadingBg.blocksRaycasts = true;
        loadingBg.alpha = 1;

        // Get static scene model
        _MySceneModel = sceneModel as ResearchTreeWindowSceneModel;

        // Editor-only fallback for running the scene on its own: it takes the first entry of the
        // topic status dictionary and passes no hospital view, so HandleTopBarState logs its
        // error.
        if (_MySceneModel == null && Application.isEditor)
        {
            var firstResearchTopic = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.GetEnumerator();
            firstResearchTopic.MoveNext();
            var topicStatus = firstResearchTopic.Current.Value;
            _MySceneModel = new ResearchTreeWindowSceneModel(topicStatus, null);
        }

        _sceneModel = _MySceneModel;

        // Returns before any items are built, which also skips base initialization and the overlay
        // lowering at the end.
        if (_MySceneModel.researchTopicStatus == null)
        {
            GameLog.LogError("Unable to finish scene loading for ResearchTreeWindow because ResearchTopicStatus is null");
            yield break;
        }

        // Configure scene title
        _titleLabel.text = LocalizationManager.GetTermTranslation(_MySceneModel.researchTopicStatus.researchTopicData.Title);

        // Disable last scene camera
        Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

        // Configure top bar for the scene
        HandleTopBarState(_MySceneModel.hospitalMainView);

        _researchTreeItems = new Dictionary<string, ResearchTreeItem>();
        // Root comes from the topic's Rootnodeid. It is null if the id is not in the node manager.
        var firstNodeData = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(_MySceneModel.researchTopicStatus.researchTopicData.Rootnodeid, null);

        // Draw research tree nodes
        DrawResearchTree(firstNodeData, null);
        
        yield return null;

        // Now draw the connections
        DrawConnections();

        yield return null;

        RemoveRecentlyUnlockedStateForNodes(firstNodeData);
        // Base initialization runs only after the tree and its connections exist.
        yield return base.InitSequence(sceneModel);

        // Subscribed only after the dictionary is complete, so a refresh never walks a partial
        // tree.
        Singleton<ResearchNodeManager>.Instance.OnUpdatedResearchTree += UpdateAllResearchTreeNodes;

        if (sceneIntroAnimator != null)
        {
            sceneIntroAnimator.enabled = true;
        }
        
        yield return new WaitForEndOfFrame();

        loadingBg.interactable = false;
        loadingBg.blocksRaycasts = false;
        loadingBg.alpha = 0;
    }

    public override void OnFocus()
    {
        base.OnFocus();

        HandleTopBarState(_MySceneModel.hospitalMainView);
    }

    /// <summary>
    /// Walks depth-first from the given node through nextNodeId. It skips empty ids, the "NONE"
    /// marker and ids the manager does not know. End-branch items are never visited because they
    /// exist only in this scene.
    /// </summary>
    private void RemoveRecentlyUnlockedStateForNodes(ResearchNodeStatus nodeStatus)
    {
        // remove current nodeStataus!
        Singleton<ResearchNodeManager>.Instance.RemoveTreeNodeAsRecentlyUnlocked(nodeStatus.id);

        if (nodeStatus.IsLeaf)
        {
            return;
        }

        var itr = nodeStatus.nextNodeId.GetEnumerator();
        while (itr.MoveNext())
        {
            string nextNodeId = itr.Current;

            ResearchNodeStatus nextResearchNodeState = null;
            if (!string.IsNullOrEmpty(nextNodeId) &&
                !"NONE".Equals(nextNodeId) &&
                Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValue(nextNodeId, out nextResearchNodeState))
            {
                RemoveRecentlyUnlockedStateForNodes(nextResearchNodeState);
            }
        }
    }

    [ContextMenu("Update Research Tree States")]
    private void TriggerUpdateAllResearchTree()
    {
        Singleton<ResearchNodeManager>.Instance.UpdateTreeByTopicId(_MySceneModel.researchTopicStatus.researchTopicData.Entryid, true);
    }

    private void UpdateAllResearchTreeNodes(string topicId)
    {
        // Re-initializes every item with its current status and reward flag. It ignores events for
        // other topics and any event after the back lock is set.
        if (!_backTransitionLocked && topicId.Equals(_MySceneModel.researchTopicStatus.id))
        {
            foreach (var item in _researchTreeItems)
            {
                item.Value.Initialize(this, item.Value.NodeStatus, _MySceneModel.hospitalMainView, item.Value.IsRewardNode, GoBackToResearchTopicsListScene);
            }
        }
    }

    /// <summary>
    /// Depth-first build. A null existingParentItem means the root, which uses _firstNode. Each
    /// child is cloned from its parent's item under the same transform parent. An id already in the
    /// dictionary is skipped, so a node reachable from two parents is built once, under the first
    /// parent visited.
    /// </summary>
    private void DrawResearchTree(ResearchNodeStatus parentNodeData, ResearchTreeItem existingParentItem = null)
    {
        ResearchTreeItem parentItem = null;

        if (existingParentItem == null)
        {
            // First node, configure and save for further use
            parentItem = _firstNode;
            parentItem.Initialize(this, parentNodeData, _MySceneModel.hospitalMainView, false, GoBackToResearchTopicsListScene);
            parentItem.gameObject.name = parentNodeData.id;
            _researchTreeItems[parentNodeData.id] = parentItem;
        }
        else
        {
            // An auto generated node (that is on first place on the childrens list), we use it to duplicate other items
            parentItem = existingParentItem;
        }
        // Each item is reset here before its own children are linked, because clones start as
        // copies of their parent item.
        parentItem.ResetConnections();

        var itr = parentNodeData.nextNodeId.GetEnumerator();
        while (itr.MoveNext())
        {
            string nodeId = itr.Current;
            ResearchNodeStatus researchNodeChildState = null;

            if (_researchTreeItems.ContainsKey(nodeId))
            {
                Debug.LogWarningFormat("Skipping node with id {0} because it was already configured", nodeId);
                continue;
            }

            var childrenNode = Object.Instantiate(parentItem, parentItem.transform.parent);
            researchNodeChildState = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(nodeId, null);
            childrenNode.Initialize(this, researchNodeChildState, _MySceneModel.hospitalMainView, false, GoBackToResearchTopicsListScene);
            childrenNode.gameObject.name = researchNodeChildState.id;
            _researchTreeItems[researchNodeChildState.id] = childrenNode;

            // Links the child to its parent only when the rules in SetInitialPositionForNodes
            // allow it.
            SetInitialPositionForNodes(parentItem, childrenNode);

            // Called after the child is linked, so the container width uses the child's new local
            // position.
            IncreaseContainerSize(childrenNode.transform.localPosition, childrenNode.GetSize());

            DrawResearchTree(researchNodeChildState, childrenNode);
        }

        ProfileResearchTopicData profileResearchTopicData = Singleton<ResearchTopicManager>.Instance.ProcessingTopics.TryGetValueWithDefaultReturn(parentNodeData.researchNodeData.Topicid, null);
        ProfileResearchNodeData profileResearchNodeData = Singleton<ResearchNodeManager>.Instance.ProcessingResearch.TryGetValueWithDefaultReturn(parentNodeData.id, null);

        // If the current player is entitled to the Tree Levels feature, we are using that way of getting the rewards, the Price node woulnd' be used on those cases
        /*
            We need to check for a reset tree case, creating a confusing case... this below should be part of a validation util class
            IF *is not entitled* for TreeLevels AND
                (profileResearchTopicData is null OR profileResearchNodeData is null OR has not been reset OR final price was not claimed) THEN
            Add the End Branch node with rewards...
         */

        // Validate if topic has been reset to avoid adding the End Branch node 
        bool allowEndBranchNode = true;
        // When both profile records exist and tree level-up is disabled, the end node is allowed
        // only if the topic was not reset and the last reward was not claimed. Example:
        // hasBeenReset false and lastNodeRewardClaimed true gives false. In every other case the
        // end node is allowed.
        if (profileResearchTopicData != null
            && profileResearchNodeData != null
            && !Singleton<ResearchTopicManager>.Instance.TreeLevelUpEnabled)
        {
            allowEndBranchNode = !profileResearchTopicData.hasBeenReset && !profileResearchNodeData.lastNodeRewardClaimed;
        }

        // Even when allowed, only leaves (nextNodeId null or empty) get an end-branch item.
        if (allowEndBranchNode)
        {
            // Configure End Branch things!

            // Last Node of all time!
            if (parentNodeData.nextNodeId == null || parentNodeData.nextNodeId.Count == 0)
            {
                AddEndBranchNode(parentItem);
            }
        }
    }

    private void AddEndBranchNode(ResearchTreeItem lastNodeForBranch)
    {
        // Clones the leaf and gives the copy a synthetic status with id leaf id + "_price".
        // LockedByPath is copied unchanged. Completed becomes PriceCompleted, and any other state
        // becomes PriceRewardAvailable.
        var researchBranchNode = Instantiate(lastNodeForBranch, lastNodeForBranch.transform.parent);
        var researchBranchNodeState = new ResearchNodeStatus();
        researchBranchNodeState.id = lastNodeForBranch.NodeStatus.id + "_price";
        if ( lastNodeForBranch.NodeStatus.researchNodeState != ResearchNodeStates.LockedByPath ) {
                researchBranchNodeState.UpdateNodeState(lastNodeForBranch.NodeStatus.researchNodeState == ResearchNodeStates.Completed ? ResearchNodeStates.PriceCompleted : ResearchNodeStates.PriceRewardAvailable);
        } else {
                researchBranchNodeState.UpdateNodeState(lastNodeForBranch.NodeStatus.researchNodeState);
        }
        
        researchBranchNodeState.researchNodeData = new ResearchNodesDataEntriesData();
        researchBranchNodeState.researchNodeData.Entryid = researchBranchNodeState.id;
        // The single dependency (the leaf) and the Right branch make DrawConnections turn on the
        // leaf's Right connection again.
        researchBranchNodeState.researchNodeData.Nodedependencyid = new string[] { lastNodeForBranch.NodeStatus.id };
        researchBranchNodeState.researchNodeData.Topicid = lastNodeForBranch.NodeStatus.researchNodeData.Topicid;
        researchBranchNodeState.researchNodeData.Nodebranchconfiguration = new string[] { NodeBranchConfiguration.Right.ToString() };

        researchBranchNode.gameObject.name = researchBranchNodeState.id;

        // The fourth argument true marks this item as the reward node. UpdateAllResearchTreeNodes
        // passes that flag back on each refresh.
        researchBranchNode.Initialize(this, researchBranchNodeState, _MySceneModel.hospitalMainView, true, GoBackToResearchTopicsListScene);
        _researchTreeItems[researchBranchNodeState.id] = researchBranchNode;

        lastNodeForBranch.ConnectNode(researchBranchNode);
        lastNodeForBranch.SetActiveConnection(NodeBranchConfiguration.Right);

        IncreaseContainerSize(researchBranchNode.transform.localPosition, researchBranchNode.GetSize());
    }

    private void SetInitialPositionForNodes(ResearchTreeItem parent, ResearchTreeItem child)
    {
        // Only a child's first dependency places and links it. Items reached through another
        // parent stay unlinked here, though DrawConnections still lights their lines. Both arrays
        // are indexed at 0, so each needs at least one entry.
        if (child.NodeStatus.researchNodeData.Nodedependencyid[0] != parent.NodeStatus.id)
        {
            GameLog.LogWarning(string.Format("Skipping set position for node {0} because parent is not the first one", child.NodeStatus.id));
            return;
        }

        if (string.IsNullOrEmpty(child.NodeStatus.researchNodeData.Nodebranchconfiguration[0]))
        {
            GameLog.LogWarning(string.Format("Position direction for child {0} and parent {1} must not be an empty value", child.NodeStatus.id, parent.NodeStatus.id));
            return;
        }

        parent.ConnectNode(child);
    }

    private void DrawConnections()
    {
        ResearchTreeItem targetNode = null;
        foreach (var item in _researchTreeItems.Values)
        {
            // Nodedependencyid and Nodebranchconfiguration are parallel by index. For dependencies
            // [A, B] with configurations [c0, c1], item A turns on connection c0 and item B turns
            // on c1. Ids that are empty or not built are skipped.
            for (int i = 0, length = item.NodeStatus.researchNodeData.Nodedependencyid.Length; i < length; i++)
            {
                var relatedNodeId = item.NodeStatus.researchNodeData.Nodedependencyid[i];
                if (string.IsNullOrEmpty(relatedNodeId) || !_researchTreeItems.TryGetValue(relatedNodeId, out targetNode))
                {
                    continue;
                }

                var branchConfiguration = EnumExtensions.GetParsedEnumValue<NodeBranchConfiguration>(item.NodeStatus.researchNodeData.Nodebranchconfiguration[i]);
                targetNode.SetActiveConnection(branchConfiguration);
            }
        }
    }

    /// <summary>
    /// Called at init and on every focus, so the top bar is set up again after another scene
    /// changes it.
    /// </summary>
    private void HandleTopBarState(HospitalMainViewController topBarController)
    {
        if (topBarController != null)
        {
            topBarController.HudLogic.SetButtonGroupActivation(false, false, false);
            topBarController.DeselectLastRoom();

            topBarController.PlayerHudLogic.ToggleResourceItemsInfo(true);
        }
        else
        {
            GameLog.LogError("ResearchTreeWindowSceneController - Missing HospitalMainViewController. Unable to handle topbar visualization");
        }
    }

    #region Transition To Back Logic

    /// <summary>
    /// Called by items through the callback passed to Initialize. Invoke finds OnBackTransition by
    /// its name string, so renaming that method silently breaks this delay.
    /// </summary>
    private void GoBackToResearchTopicsListScene()
    {
        Singleton<ResearchNodeManager>.Instance.OnUpdatedResearchTree -= UpdateAllResearchTreeNodes;
        _backTransitionLocked = true;
        Invoke("OnBackTransition", 1.5f);
    }

    #endregion Logic For Go To Back Scene

    #region ISceneTransition

    public override void OnBackTransition()
    {
        // Does nothing until initialized or while the transition manager is busy.
        if (_isInitialized && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition())
        {
            if (backTransitionClickSfx != null)
            {
                backTransitionClickSfx.PlaySFX();
            }

            // An open popup takes the back press: it is closed, and the scene stays.
            if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
            {
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp(true);
                return;
            }

            var topicsListControllerInstance = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType(SceneIndexEnum.MedicalResearchScene);
            var topicsListWindowCreated = topicsListControllerInstance != null;

            // If the topics list is already on screen, this additive scene is closed. If the list
            // is missing, it is loaded additively. If the list exists but no additive scene is
            // active, nothing happens.
            if (topicsListWindowCreated && Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
            {
                Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
            }
            else if (!topicsListWindowCreated)
            {
                StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.MedicalResearchScene, new ResearchTopicsWindowSceneModel(_MySceneModel.hospitalMainView)));
            }
        }
    }

    private void GoingToBackTransition()
    {
        // Ignores requests once a back transition has started.
        if (!_backTransitionLocked)
        {
            OnBackTransition();
        }
    }

    #endregion ISceneTransition

    private void OnDestroy()
    {
        // The manager may already be gone when scenes are torn down, so it is checked before
        // unsubscribing.
        if (Singleton<ResearchNodeManager>.Instance != null)
        {
            Singleton<ResearchNodeManager>.Instance.OnUpdatedResearchTree -= UpdateAllResearchTreeNodes;
        }
    }
}
