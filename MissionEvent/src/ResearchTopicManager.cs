/*
 * Builds one status entry per research topic from the topic data map, overlays the saved profile
 * state, and moves topics between Dormant and InList according to a validator. StartResearchData
 * has to run before OnPostInitialization, which refreshes every topic and its node tree through
 * ResearchNodeManager and then groups node statuses by topic. Completion figures come from
 * recursive longest-path walks over each node's nextNodeId links. LevelUpTree and
 * ResetCompleteTree set every node under the root back to Dormant, clear the completed path, mark
 * the topic as recently reset, recompute the tree and raise OnTreeReset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResearchTopicManager : Singleton<ResearchTopicManager>
{
    /// <summary>
    /// After StartResearchData this is the profile's own ListResearchTopics dictionary, or a new
    /// one attached to the profile, so changes made through it are what the profile saves.
    /// </summary>
    private Dictionary<string, ProfileResearchTopicData> _processingTopics;
    private Dictionary<string, ResearchTopicDataEntriesData> _topicDataMap;
    private List<ResearchTopicDataEntriesData> _topicsList;

    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public event Action<string> OnTreeReset = (topicId) => { };

    /// <summary>
    /// Created lazily on the first IsResearchTopicValid call and bound to the local profile data at
    /// that moment.
    /// </summary>
    private ResearchTopicValidator _researchTopicValidator;

    /// <summary>
    /// Both flags stay true until StartResearchData reads the general data entries.
    /// </summary>
    private bool _treeLevelUpEnabled = true;
    private bool _treeReplayable = true;

    /// <summary>
    /// Lazily created; LevelUpTree and ResetCompleteTree add to it, and entries leave only through
    /// RemoveTopicAsRecentlyReset.
    /// </summary>
    private HashSet<string> _recentlyResetTopics;

    /// <summary>
    /// Read once in StartResearchData and passed by ResearchNodeManager.UpdateTreeByTopicId into
    /// the recursive tree update.
    /// </summary>
    public bool LockByPathEnabled { get; private set; }

    // Getters
    public bool TreeLevelUpEnabled { get { return _treeLevelUpEnabled; } }
    public bool AreTreesReplayable { get { return _treeReplayable; } }

    public Dictionary<string, ResearchTopicStatus> ResearchTopicStatus { get { return _researchTopicStatus; } }
    public  Dictionary<string, ProfileResearchTopicData> ProcessingTopics { get { return _processingTopics; } }
    public Dictionary<string, List<ResearchNodeStatus>> TopicNodeList { get { return _topicNodeList; } }

    private Dictionary<string, ResearchTopicStatus> _researchTopicStatus = new Dictionary<string, ResearchTopicStatus>();
    /// <summary>
    /// Empty until OnPostInitialization groups the node statuses by their Topicid.
    /// </summary>
    private Dictionary<string, List<ResearchNodeStatus>> _topicNodeList = new Dictionary<string, List<ResearchNodeStatus>>();

    /// <summary>
    /// An id that is in the reset set but is not a known topic still yields false.
    /// </summary>
    public bool HasTopicBeenRecentlyReset(string topicId)
    {
        ResearchTopicStatus topicStatus = _researchTopicStatus.TryGetValueWithDefaultReturn(topicId, null);
        if (topicStatus == null)
        {
            return false;
        }
        
        return _recentlyResetTopics != null && _recentlyResetTopics.Contains(topicId);
    }

    /// <summary>
    /// Returns true only when the id was not already in the set.
    /// </summary>
    private bool AddTopicAsRecentlyReset(string topicId)
    {
        if (_recentlyResetTopics == null)
        {
            _recentlyResetTopics = new HashSet<string>();
        }
        
        return !_recentlyResetTopics.Contains(topicId) && _recentlyResetTopics.Add(topicId);
    }

    public bool RemoveTopicAsRecentlyReset(string topicId)
    {
        if (_recentlyResetTopics == null)
        {
            return false;
        }
        
        return _recentlyResetTopics.Remove(topicId);
    }

    // Method
    public void StartResearchData()
    {
        // Initialize Data variables
        _topicDataMap = Singleton<DataManager>.Instance.ResearchTopicDataMap;
        _topicsList = _topicDataMap.Values.ToList();
        GeneralDataData enableTreeLevelUp = Singleton<DataManager>.Instance.GeneralDataMap.TryGetValueWithDefaultReturn(GeneralDataEntriesId.EnableTreeLevelUp);
        // Convert.ToBoolean accepts only "True" or "False" (case-insensitive, surrounding spaces
        // allowed) and throws FormatException for any other text.
        _treeLevelUpEnabled = Convert.ToBoolean(enableTreeLevelUp.Stringvalue);
        GeneralDataData enableResearchReplay = Singleton<DataManager>.Instance.GeneralDataMap.TryGetValueWithDefaultReturn(GeneralDataEntriesId.EnableResearchReplayability);
        _treeReplayable = Convert.ToBoolean(enableResearchReplay.Stringvalue);
        // Unlike the two entries above, a missing lock-by-path entry falls back to "False", so the
        // feature is off by default.
        GeneralDataData lockByPathEnabled = Singleton<DataManager>.Instance.GeneralDataMap.TryGetValueWithDefaultReturn(GeneralDataEntriesId.EnableTreeLockByPath, new GeneralDataData() { Stringvalue = "False" });
        LockByPathEnabled = Convert.ToBoolean(lockByPathEnabled.Stringvalue);

        // Store in ResearchTopicStatus the status of all the Research Topics available
        foreach (KeyValuePair<string, ResearchTopicDataEntriesData> topic in _topicDataMap)
        {
            // Every topic starts Dormant at tree level 1; saved profile data overwrites this
            // below. The entry is keyed by Entryid, not by the map key.
            ResearchTopicStatus topicStatus = new ResearchTopicStatus();
            topicStatus.id = topic.Key;
            topicStatus.researchTopicData = topic.Value;
            topicStatus.state = ResearchTopicStates.Dormant;
            topicStatus.treeLevel = 1;
            _researchTopicStatus.Add(topicStatus.researchTopicData.Entryid, topicStatus);
        }

        // Process already saved topics in profile
        _processingTopics = Singleton<ProfileManager>.Instance.LocalProfileData.ListResearchTopics;

        // A null list means the profile has no saved topics; a fresh dictionary is attached to the
        // profile so later writes are persisted.
        if (_processingTopics != null)
        {
            foreach (KeyValuePair<string, ProfileResearchTopicData> processingTopic in _processingTopics)
            {
                ResearchTopicStatus researchTopicStatus;
                // Saved entries with an empty id or an id absent from the data map are logged and
                // skipped, leaving that topic at its defaults.
                if (!string.IsNullOrEmpty(processingTopic.Value.id)
                    && _researchTopicStatus.TryGetValue(processingTopic.Value.id, out researchTopicStatus))
                {
                    researchTopicStatus.state = processingTopic.Value.state;
                    researchTopicStatus.treeLevel = processingTopic.Value.treeLevel;
                    // For loaded topics the status and the profile entry now share the same
                    // completed-path list.
                    researchTopicStatus.currentCompletedPath = processingTopic.Value.currentCompletedPath;

                    // The saved state may be out of date, so validity is re-evaluated: a saved
                    // Dormant topic that is now valid becomes InList, and a saved non-Dormant
                    // topic that is now invalid becomes Dormant.
                    UpdateTopicStateByUnlockStatus(researchTopicStatus);
                }
                else if (string.IsNullOrEmpty(processingTopic.Value.id))
                {
                    GameLog.LogError("Unable to fetch data for item topic because id is null");
                }
                else
                {
                    GameLog.LogError("Unable to fetch data for item topic because id " + processingTopic.Value.id + " was not found");
                }
            }
        }
        else
        {
            _processingTopics = new Dictionary<string, ProfileResearchTopicData>();
            Singleton<ProfileManager>.Instance.LocalProfileData.ListResearchTopics = _processingTopics;
        }
    }

    /// <summary>
    /// The tree update follows nextNodeId, which ResearchNodeManager.OnPostInitialization fills, so
    /// that step must come first or child nodes are not visited.
    /// </summary>
    public void OnPostInitialization()
    {
        // Refreshes every topic and node, then saves the profile once.
        ResearchTopicManager.Instance.UpdateStatusForAllResearchTreeNodes();

        foreach (ResearchNodeStatus node in ResearchNodeManager.Instance.ResearchNodeStatus.Values)
        {
            List<ResearchNodeStatus> topicNodeList;
            // Groups every node status by its Topicid, creating each topic's list the first time
            // that topic is seen.
            if (!_topicNodeList.TryGetValue(node.researchNodeData.Topicid, out topicNodeList))
            {
                _topicNodeList.Add(node.researchNodeData.Topicid, topicNodeList = new List<ResearchNodeStatus>());
            }

            (topicNodeList ?? (topicNodeList = new List<ResearchNodeStatus>())).Add(node);
        }
    }

    public Boolean IsResearchTopicValid(string researchTopicId, bool checkNextResearchDeptLevel = false)
    {
        ResearchTopicStatus topicStatus = null;
        // An unknown id is logged and reported as invalid rather than throwing.
        if (!_researchTopicStatus.TryGetValue(researchTopicId, out topicStatus))
        {
            GameLog.LogError(string.Format(
                "Unable to retrieve if research topic with id {0} is valid because it doesn't exists in researchTopicStatus dictionary",
                researchTopicId));
            return false;
        }

        // Create a new Validator
        if (_researchTopicValidator == null)
        {
            _researchTopicValidator = new ResearchTopicValidator(Singleton<ProfileManager>.Instance.LocalProfileData);
        }

        // Ask the validator if topic is valid
        return _researchTopicValidator.IsValid(topicStatus.researchTopicData, checkNextResearchDeptLevel);
    }

    /// <summary>
    /// Only the Processing state counts as active; InList and Completed topics return false.
    /// </summary>
    public Boolean IsResearchTopicActive(string researchTopicId)
    {
        ResearchTopicStatus topicStatus = null;
        if (!_researchTopicStatus.TryGetValue(researchTopicId, out topicStatus))
        {
            GameLog.LogError(string.Format(
                "Unable to retrieve if research topic with id {0} is valid because it doesn't exists in researchTopicStatus dictionary",
                researchTopicId));
            return false;
        }

        return topicStatus.state == ResearchTopicStates.Processing;
    }

    public bool IsAnyResearchTopicActive()
    {
        return _researchTopicStatus.Any(x => x.Value.state == ResearchTopicStates.Processing);
    }

    public bool ResearchTopicIsOrHasBeenActive(string researchTopicId)
    {
        ProfileResearchTopicData topicData = _processingTopics.TryGetValueWithDefaultReturn(researchTopicId, null);
        // True only when the profile holds an entry for the topic and its timesActive counter is
        // above zero.
        return topicData != null && topicData.timesActive > 0;
    }

    /// <summary>
    /// Returns -1 for an unknown topic. Example: two non-null entries in currentCompletedPath and
    /// an active max path of 5 give 2/5 = 0.4, and 40 after Constants.RoundToClosestInt.
    /// </summary>
    public int GetTreeCompletionPercentage(string topicId)
    {
        ResearchTopicStatus topicStatus;
        if (!ResearchTopicStatus.TryGetValue(topicId, out topicStatus))
        {
            GameLog.LogError(string.Format("Couldn't find completion percentage for topic with id {0}, topic doesn't exist", topicId));
            return -1;
        }

        // Only non-null entries of the completed path are counted.
        int completeCount = topicStatus.currentCompletedPath.Count(w => w != null);
        int maxCount = this.GetActiveMaxPathLength(topicId);

        float div = ((float)completeCount / (float)maxCount);
        return Constants.RoundToClosestInt(div * 100f);
    }

    /// <summary>
    /// Completed nodes over all nodes of the topic, so 3 completed out of 12 gives 25.
    /// </summary>
    public int GetTreeAbsoluteCompletionPercentage(string topicId)
    {
        Vector2 absoluteCompletion = this.GetTreeAbsoluteCompletion(topicId);

        float div = absoluteCompletion.x / absoluteCompletion.y;
        return Constants.RoundToClosestInt(div * 100f);
    }

    /// <summary>
    /// x holds the completed node count and y the total count; both stay zero for an unknown topic
    /// or before OnPostInitialization has filled the node lists.
    /// </summary>
    public Vector2 GetTreeAbsoluteCompletion(string topicId)
    {
        Vector2 absoluteCompletion = Vector2.zero;
        List<ResearchNodeStatus> nodeList = _topicNodeList.TryGetValueWithDefaultReturn(topicId, null);

        if (nodeList != null)
        {
            absoluteCompletion.y = nodeList.Count;

            for (int i = 0; i < absoluteCompletion.y; i++)
            {
                if (nodeList[i].IsResearchCompleted)
                {
                    absoluteCompletion.x++;
                }
            }
        }

        return absoluteCompletion;
    }

    public IEnumerator OpenResearchTreeSceneByTopicId(string topicId)
    {
        ResearchTopicStatus topicStatus = _researchTopicStatus.TryGetValueWithDefaultReturn(topicId, null);

        if (topicStatus == null)
        {
            GameLog.LogError(string.Format(
                "Unable to open research tree scene for topic id {0} because it wasn't found",
                topicId));
            yield break;
        }

        // The as cast yields null when the current scene controller is not a
        // HospitalMainViewController; that null is passed to the scene model as is.
        HospitalMainViewController sceneController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;

        var researchTreeModel = new ResearchTreeWindowSceneModel(topicStatus, sceneController);

        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(researchTreeModel, false, false, false));
    }

    [ContextMenu("Update Status For All Research Tree Nodes")]
    public void UpdateStatusForAllResearchTreeNodes()
    {
        // Each tree is updated without saving, and a single save follows the loop.
        foreach(ResearchTopicStatus topicStatus in _researchTopicStatus.Values)
        {
            UpdateTopicStateByUnlockStatus(topicStatus);
            ResearchNodeManager.Instance.UpdateTreeByTopicId(topicStatus.id, false);
        }
        
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    public void UpdateAllTopicStatesByUnlockStatus()
    {
        foreach (ResearchTopicStatus topicStatus in _researchTopicStatus.Values)
        {
            UpdateTopicStateByUnlockStatus(topicStatus);
        }
    }

    /// <summary>
    /// An end node with no profile entry counts as unclaimed, and a topic with no end nodes returns
    /// true.
    /// </summary>
    public bool AreAllEndNodeRewardsClaimedForTopic(string topicId)
    {
        ResearchTopicStatus statusForTopic = _researchTopicStatus.TryGetValueWithDefaultReturn(topicId);

        int numberOfRewardsClaimedInEndNodes = 0;
        
        foreach (string id in statusForTopic.researchTopicData.Endnodeids)
        {
            ProfileResearchNodeData researchInProcess =  ResearchNodeManager.Instance.ProcessingResearch.TryGetValueWithDefaultReturn(id);
       
            if (researchInProcess != null && researchInProcess.lastNodeRewardClaimed)
            {
                numberOfRewardsClaimedInEndNodes ++;
            }
        }
        
        return numberOfRewardsClaimedInEndNodes == statusForTopic.researchTopicData.Endnodeids.Length;
    }

    /// <summary>
    /// End nodes missing from the node status dictionary are skipped and do not block a true
    /// result; a topic with no end nodes returns true.
    /// </summary>
    public bool AreAllEndNodesCompleted(string topicId)
    {
        ResearchTopicStatus statusForTopic = _researchTopicStatus.TryGetValueWithDefaultReturn(topicId);

        foreach (string id in statusForTopic.researchTopicData.Endnodeids)
        {
            ResearchNodeStatus researchInProcess =  ResearchNodeManager.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(id);

            if (researchInProcess != null && researchInProcess.researchNodeState != ResearchNodeStates.Completed)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only two transitions happen here: valid and Dormant becomes InList, and invalid and not
    /// Dormant becomes Dormant. A valid topic in any other state is left unchanged.
    /// </summary>
    private void UpdateTopicStateByUnlockStatus(ResearchTopicStatus topicStatus)
    {
        bool isValid = this.IsResearchTopicValid(topicStatus.id);

        if (isValid && topicStatus.state == ResearchTopicStates.Dormant)
        {
            topicStatus.UpdateTopicState(ResearchTopicStates.InList);
        }
        else if (!isValid && topicStatus.state != ResearchTopicStates.Dormant)
        {
            topicStatus.UpdateTopicState(ResearchTopicStates.Dormant);
        }
    }

    /// <summary>
    /// Returns -1 for an unknown topic; length counts nodes, so a root without children gives 1.
    /// </summary>
    public int GetMaxPathLength(string topicId)
    {
        ResearchTopicStatus status;
        if (_researchTopicStatus.TryGetValue(topicId, out status))
        {
            // Longest path from the root node, counted in nodes.
            return FindMaxThroughAllNodes(status.researchTopicData.Rootnodeid);
        }

        return -1;
    }

    public int GetActiveMaxPathLength(string topicId)
    {
        ResearchTopicStatus status;
        if (_researchTopicStatus.TryGetValue(topicId, out status))
        {
            if ((status.currentCompletedPath != null) && (status.currentCompletedPath.Count > 0))
            {
                // Counts the completed path, minus its last node, plus the longest path from that
                // last node. Example: path [A, B] with a longest path of 3 from B gives (2 - 1) +
                // 3 = 4, so B is counted only once.
                return (status.currentCompletedPath.Count -1) + FindMaxThroughAllNodes(status.currentCompletedPath[status.currentCompletedPath.Count - 1]);
            }


            // With no completed path, the length is measured along the active path from the root.
            return FindMaxThroughActivePath(status.researchTopicData.Rootnodeid);
        }

        GameLog.LogError(string.Format("Unable to retrieve MaxPathLength for topic with id {0}. It wasn't found inside TopicStatusList", topicId));
        return -1;
    }

    /// <summary>
    /// Depth of the deepest branch in nodes. Example: root→A→B and root→C gives 1 + max(2, 1) = 3.
    /// The dictionary indexer throws if a child id has no status entry.
    /// </summary>
    public int FindMaxThroughAllNodes(string rootNode)
    {
        if(string.IsNullOrEmpty(rootNode))
        {
            return 0;
        }


        ResearchNodeStatus node = ResearchNodeManager.Instance.ResearchNodeStatus[rootNode];

        int maxPath = 0;

        for (int i = 0; i < node.nextNodeId.Count; i++)
        {
            maxPath = Math.Max(FindMaxThroughAllNodes(node.nextNodeId[i]), maxPath);
        }

        return 1 + maxPath;
    }

    /// <summary>
    /// An uncompleted root counts its whole tree. Otherwise descent continues through completed
    /// nodes and through the first uncompleted node after them, and everything below that node is
    /// followed. Example: completed root R with children A (completed) and B (dormant), A→C→D and
    /// B→E: C is the first uncompleted node and its branch gives 2, so A gives 3, B gives 2 and R
    /// gives 4.
    /// </summary>
    public int FindMaxThroughActivePath(string rootNode, bool parentIsCompleted = false, bool lastCompleted = false)
    {

        if (string.IsNullOrEmpty(rootNode))
        {
            return 0;
        }

        ResearchNodeStatus node = ResearchNodeManager.Instance.ResearchNodeStatus[rootNode];

        int maxPath = 0;

        bool isRoot = node.IsRoot;
        bool nodeCompleted = node.researchNodeState == ResearchNodeStates.Completed;

        if (isRoot && !nodeCompleted)
        {
            return FindMaxThroughAllNodes(rootNode);
        }
        
        for (int i = 0; i < node.nextNodeId.Count; i++)
        {
            if(!lastCompleted)
            {
                // lastCompleted becomes true at the first uncompleted node whose parent was
                // completed, and once true it stays true for the rest of that branch.
                lastCompleted = !nodeCompleted && parentIsCompleted;
            }

            if(lastCompleted || nodeCompleted)
            {
                maxPath = Math.Max(FindMaxThroughActivePath(node.nextNodeId[i], nodeCompleted, lastCompleted), maxPath);
            }
        }

        return 1 + maxPath;
    }

    public bool IsAnyTopicAvailable()
    {
        // Works on a copy so the stored topic list is not modified; the validator runs once for
        // every topic on each call.
        List<ResearchTopicDataEntriesData> availableTopics = new List<ResearchTopicDataEntriesData>(_topicsList);
        availableTopics.RemoveAll(x => !IsResearchTopicValid(x.Entryid));
        return availableTopics.Count > 0;
    }

    public void LevelUpTree(string topicId)
    {
        // Does nothing at all while level-up is disabled in the general data.
        if(!_treeLevelUpEnabled)
        {
            return;
        }

        ResearchTopicStatus topicStatus;
        if(!_researchTopicStatus.TryGetValue(topicId, out topicStatus))
        {
            GameLog.LogError(string.Format("Coulnd't find topic with id {0}", topicId ));
            return;
        }

        ProfileResearchTopicData profileTopic;
        // A topic with no profile entry gets one created at level 1 and stored through the profile
        // before the level-up continues.
        if (!_processingTopics.TryGetValue(topicId, out profileTopic))
        {
            // Meanwhile, create one
            GameLog.LogWarning("Trying to level up a topic that isn't active in profile");
            profileTopic = new ProfileResearchTopicData();
            profileTopic.id = topicId;
            profileTopic.state = ResearchTopicStates.InList;
            profileTopic.treeLevel = 1;
            Singleton<ProfileManager>.Instance.LocalProfileData.saveResearchTopicProfileData(topicId, profileTopic);
        }

        // The level is raised on both the status and the profile entry to keep them in step. When
        // trees are not replayable, nothing is reset or raised, yet the topic is still marked as
        // recently reset, updated and announced below.
        if (ResearchTopicManager.Instance.AreTreesReplayable)
        {
            //Level up Tree
            // Status
            topicStatus.treeLevel ++;

            // Profile
            profileTopic.treeLevel ++;

            // Reset Tree
            this.ResetTree(profileTopic.id);

            // Only deactivate the topic
            topicStatus.UpdateTopicState(ResearchTopicStates.InList);   

            // Clear List of completed nodes
            // Status
            topicStatus.currentCompletedPath.Clear();

            // Profile
            profileTopic.currentCompletedPath.Clear(); 
        }

        this.AddTopicAsRecentlyReset(topicId);
        // Runs after the reset so the now-Dormant root is moved back to InList if its topic is
        // valid; this call also saves the profile.
        ResearchNodeManager.Instance.UpdateTreeByTopicId(profileTopic.id, true);

        // Logging event
        Singleton<AnalyticsManager>.Instance.ResearchTopicLevelUp(profileTopic.treeLevel, profileTopic.id);

        
        this.OnTreeReset(topicId);

    }

    /// <summary>
    /// Same steps as LevelUpTree, without the enable check and without raising the tree level;
    /// hasBeenReset is set even when trees are not replayable.
    /// </summary>
    public void ResetCompleteTree(string topicId)
    {
        ResearchTopicStatus topicStatus;
        if (!_researchTopicStatus.TryGetValue(topicId, out topicStatus))
        {
            GameLog.LogError(string.Format("Coulnd't find topic with id {0}", topicId));
            return;
        }

        ProfileResearchTopicData profileTopic;
        if (!_processingTopics.TryGetValue(topicId, out profileTopic))
        {
            // Meanwhile, create one
            GameLog.LogWarning("Trying to level up a topic that isn't active in profile");
            profileTopic = new ProfileResearchTopicData();
            profileTopic.id = topicId;
            profileTopic.state = ResearchTopicStates.InList;
            profileTopic.treeLevel = 1;
            Singleton<ProfileManager>.Instance.LocalProfileData.saveResearchTopicProfileData(topicId, profileTopic);
        }

        if (ResearchTopicManager.Instance.AreTreesReplayable)
        {   
            // Reset Tree
            this.ResetTree(profileTopic.id);            

            // Only deactivate the topic
            topicStatus.UpdateTopicState(ResearchTopicStates.InList);   

            // Clear List of completed nodes
            // Status
            topicStatus.currentCompletedPath.Clear();

            // Profile
            profileTopic.currentCompletedPath.Clear();
        }

        profileTopic.hasBeenReset = true;
        this.AddTopicAsRecentlyReset(topicId);
        ResearchNodeManager.Instance.UpdateTreeByTopicId(profileTopic.id, true);
        
        this.OnTreeReset(topicId);
    }

    private void ResetTree(string topicId)
    {
        // Looks the topic up in the raw data map rather than in the status dictionary.
        ResearchTopicDataEntriesData topicData = _topicDataMap.TryGetValueWithDefaultReturn(topicId);
        this.ResetAllNodes(topicData.Rootnodeid);
    }

    /// <summary>
    /// Resets children before their parent; a node reachable from several parents is reset once for
    /// each path. The indexer throws if an id has no status entry.
    /// </summary>
    private void ResetAllNodes(string rootNode)
    {
        if (string.IsNullOrEmpty(rootNode))
        {
            return;
        }

        ResearchNodeStatus node = ResearchNodeManager.Instance.ResearchNodeStatus[rootNode];

        for (int i = 0; i < node.nextNodeId.Count; i++)
        {
            this.ResetAllNodes(node.nextNodeId[i]);
        }

        node.UpdateNodeState(ResearchNodeStates.Dormant);
    }
}
