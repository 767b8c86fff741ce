using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// Profile data for each ResearchNode instance.
public class ProfileResearchNodeData {
  
  /// Id for the Research Node Instance.
  public string id;
  
  /// Node state serves to know the state of nodes once they have been loaded in a profile.
  public ResearchNodeStates nodeState;
 
  /// Reflect wether the reward for completing the research has been claimed by the player
  public bool lastNodeRewardClaimed;
  
  /// Constructor for this data entry.
  public ProfileResearchNodeData() {
    // A new entry starts Dormant with its reward unclaimed.
    nodeState = ResearchNodeStates.Dormant;
	lastNodeRewardClaimed = false;
    // The staffIds initializer runs before the constructor body, so the array already holds its 3
    // slots here. -1 marks a slot with no staff.
    for (int i = 0; i < staffIds.Length; i++) {
      staffIds[i] = -1;
    }
  }
  
  /// Convenience constructor.
  public ProfileResearchNodeData(ResearchNodeStatus status){
    // Copies only the id and the state, and leaves lastNodeRewardClaimed false. Staff slots are
    // reset to -1, not taken from the status.
    id = status.id;
    nodeState = status.researchNodeState; 
    for (int i = 0; i < staffIds.Length; i++) {
      staffIds[i] = -1;
    }
  }
  
  /// List of staff Ids associated with the research node.
  public int[] staffIds = new int[3];
}
