using System;
using System.Collections.Generic;
using UnityEngine;

/// Class with the basic structure needed to represent the basic status
/// of a Research Node Instance (and to show its information in the ui).
public class ResearchNodeStatus {
  /// Id of the Research tree Node Instance
  public System.String id;
  /// List of Research Node Ids that are next of the current node.
  public List<System.String> nextNodeId = new List<string>();
  /// Needed staff for research,
  public List<ResearchStaffRequirement> staffNeeded;
  
  /// Current state of the research node. It is changed through UpdateNodeState,
  /// which also updates the local profile (so that the node state is maintained).
  public ResearchNodeStates researchNodeState {
    get; private set;
  }

  /// Research node static data provided by DataManager.
  public ResearchNodesDataEntriesData researchNodeData;

  /// True if the node has no parent node.
  public bool IsRoot {
    get {
      // A node is a root when it has no dependency list, an empty list, or a first entry of
      // "NONE". Without static data it is never a root.
      return researchNodeData != null && (researchNodeData.Nodedependencyid == null || researchNodeData.Nodedependencyid.Length == 0 || "NONE".Equals(researchNodeData.Nodedependencyid[0]));
    }
  }
  
  /// True if the node has no next node.
	public bool IsLeaf {
		get {
			return (nextNodeId == null || nextNodeId.Count == 0);
		}
	}

  /// True if every known parent node is locked by path.
  public bool AreAllParentsLockedByPath {
    get {
      // A root has no parents, so it can't be locked by path. Parent ids missing from the manager
      // are skipped. If none are found, the result is true.
      if(IsRoot) { return false; }

      foreach (System.String parentId in researchNodeData.Nodedependencyid) {
        ResearchNodeStatus parent = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(parentId, null);
        if (parent != null && parent.researchNodeState != ResearchNodeStates.LockedByPath) {
          return false;
        }
      }
      return true;
    }
  }

  ///  Returns true if any parent is completed
  public bool IsAnyParentCompleted {
    get {
      // Roots count as having a completed parent, so they are always reachable. Unknown parent ids
      // are ignored.
      if(IsRoot) { return true; }
      foreach (string parentId in researchNodeData.Nodedependencyid) {
        ResearchNodeStatus parent = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus.TryGetValueWithDefaultReturn(parentId, null);
        if (parent != null && parent.researchNodeState == ResearchNodeStates.Completed) {
          return true;
        }
      }
      return false;
    }
  }

/// Other properties that may be convenient.
  public bool IsResearchEnded
  {
    get {
      // CompletedWaitPrize counts as ended, though not as completed. The prize is still pending.
      return researchNodeState == ResearchNodeStates.CompletedWaitPrize 
          || researchNodeState == ResearchNodeStates.Completed;
    }
  }
  
  public bool IsResearchCompleted
  {
    get {
      return researchNodeState == ResearchNodeStates.Completed;
    }
  }
  
  public bool IsResearchRunning
  {
    get {
      return researchNodeState == ResearchNodeStates.Processing;
    }
  }  
  
  public bool IsResearchRunningOrWaiting
  {
    get {
      return researchNodeState == ResearchNodeStates.Processing
          || researchNodeState == ResearchNodeStates.CompletedWaitPrize;
    }
  }

  public bool IsPartOfCurrentUnlockedPath {
    get {
      // Only Dormant and LockedByPath are outside the unlocked path. Every other state, including
      // Completed, is inside it.
      switch(researchNodeState){
      case ResearchNodeStates.Dormant:
      case ResearchNodeStates.LockedByPath:
        return false;
      default:
        return true;
      }
    }
  }

  public int Level {
    get {
      // The level comes from the topic's tree level, or 0 when the topic has no status. This
      // throws if researchNodeData is null.
      ResearchTopicStatus topicStatus = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(researchNodeData.Topicid, null);
      if (topicStatus != null) {
        return topicStatus.treeLevel;
      } 
      return 0;
    }
  }
  
  public void UpdateNodeState(ResearchNodeStates newNodeState) {
    // The in-memory state is set first, so the profile write stores the new state.
    researchNodeState = newNodeState;
    Singleton<ProfileManager>.Instance.LocalProfileData.changeResearchNodeState(id, this);
  }
}

public class ResearchStaffRequirement{
  public StaffCategory category;
  public TrainingItemTypes skill;
  public int energy;
  public int skillLevel;
}
