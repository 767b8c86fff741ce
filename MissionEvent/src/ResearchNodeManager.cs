using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using SelriNex.Unity.Helpers.Serialization;
using SelriNex.Unity.Helpers.PlayerData;

/// <summary>
///  Manager containing all the functionality of the research trees.
/// </summary>
public class ResearchNodeManager : Singleton<ResearchNodeManager>
{
	/// <summary>
	/// Used both as the dependency id that marks a root node and as the "no skill" marker in
	/// Staffskillrequired, so changing it affects both meanings.
	/// </summary>
	public const string ROOT_PARENT_NODE_ID = "NONE";

	/// <summary>
	///  List of researches that are currently being processed.
	/// </summary>
	Dictionary<string, ProfileResearchNodeData> _processingResearch;
	
	HospitalMainViewController _hospitalController;

	/// <summary>
	///  Keeps the list of tree nodes which have been recently unlocked, for example, by finishing a prerequisite node.
	///  This set is EMPTIED when the research tree is reset (after completing the tree in full or after a manual reset).
	/// </summary>
	HashSet<string> _recentlyUnlockedTreeNodes;
	
	/// <summary>
	///  List with all the research nodes for the game. It is initialized to empty in case this variable can be accessed before the 
	///  initializationProccess is done.
	/// </summary>
	Dictionary<string, ResearchNodeStatus> _researchNodeStatus = new Dictionary<string, ResearchNodeStatus>();
		
	/// <summary>
	/// Gets the status of the research nodes of the game.
	/// </summary>
	/// <value>The research node status.</value>
	public Dictionary<string, ResearchNodeStatus> ResearchNodeStatus
	{
		get{ return _researchNodeStatus; }
	}
	
	/// <summary>
	/// Gets the processing research.
	/// </summary>
	/// <value>The processing research.</value>
	public Dictionary<string, ProfileResearchNodeData> ProcessingResearch
	{
		get { return _processingResearch; }
	}
	
	/// <summary>
	/// Method called when the tree is updated. A treeId is passed as argument. This treeId correspond to the topicId of the tree
	/// which has been updated.
	/// </summary>
	public Action<string> OnUpdatedResearchTree = (x) => { };

	/// <summary>
	/// Method called when a node has be claimed. The nodeId is passed as argument.
	/// </summary>
	public Action<string> OnResearchNodeClaim = (x) => { }; 
	
	/// <summary>
	///  Returns TRUE if there is a tree with the passed nodeId and it has been recently unlocked. 
	/// </summary>
	public bool HasTreeNodeBeenRecentlyUnlocked(string nodeId)
	{
		// The node must exist in the status map, so ids that are only in the recently-unlocked set
		// and not in game data report false.
		var treeData = _researchNodeStatus.TryGetValueWithDefaultReturn(nodeId, null);
		if (treeData == null)
		{
			return false;
		}
		
		return _recentlyUnlockedTreeNodes != null && _recentlyUnlockedTreeNodes.Contains(nodeId);
	}

	/// <summary>
	///  Adds the specified node to the "recently unlocked" set.
	/// 
	///  Returns: TRUE if this is newly added, FALSE otherwise (i.e. it's already in the set).
	/// </summary>
	bool AddTreeNodeAsRecentlyUnlocked(string nodeId)
	{
		if (_recentlyUnlockedTreeNodes == null)
		{
			_recentlyUnlockedTreeNodes = new HashSet<string>();
		}

		// HashSet.Add already returns false for duplicates; the Contains check gives the same
		// result and just makes the "newly added" rule explicit.
		return !_recentlyUnlockedTreeNodes.Contains(nodeId) && _recentlyUnlockedTreeNodes.Add(nodeId);
	}

	/// <summary>
	///  Removes the specified node from the set of recently unlocked nodes. Returns TRUE if that node was already in the set, FALSE otherwise.
	/// </summary>
	public bool RemoveTreeNodeAsRecentlyUnlocked(string nodeId)
	{
		if (_recentlyUnlockedTreeNodes == null)
		{
			return false;
		}

		return _recentlyUnlockedTreeNodes.Remove(nodeId);
	}

	/// <summary>
	/// Method to start the research data from the DataManager.researchNodeDataMap and the assigned research from the ProfileManager.
	/// </summary>
	public void StartResearchData()
	{
		//Populate research node data with information from DataManager.researchNodeDataMap.
		Dictionary<string, ResearchNodesDataEntriesData> researchNodesData = DataManager.Instance.ResearchNodesDataMap;
		foreach(var entry in researchNodesData)
		{

			// One status is built per data entry. The Staff, Staffenergyrequired,
			// Staffskilllevelrequired and Staffskillrequired arrays are read by the same index, so
			// they must all have at least Staff.Length items.
			ResearchNodeStatus researchNodeStatus = new ResearchNodeStatus();
			researchNodeStatus.id = entry.Key;
			researchNodeStatus.researchNodeData = entry.Value;

			//Fill the staff requirements.
			var count = researchNodeStatus.researchNodeData.Staff.Length;
			for(int i = 0; i < count; i++)
			{
				ResearchStaffRequirement staffRequirements = new ResearchStaffRequirement();
				staffRequirements.category = Constants.ParseEnum<StaffCategory>(researchNodeStatus.researchNodeData.Staff[i]);
				staffRequirements.energy = researchNodeStatus.researchNodeData.Staffenergyrequired[i];
				staffRequirements.skillLevel = researchNodeStatus.researchNodeData.Staffskilllevelrequired[i];

				// A skill of "NONE" means no training skill is required for this slot, and it maps
				// to TrainingItemTypes.Max.
				if(researchNodeStatus.researchNodeData.Staffskillrequired[i] != ROOT_PARENT_NODE_ID)
				{
					staffRequirements.skill = Constants.ParseEnum<TrainingItemTypes>(researchNodeStatus.researchNodeData.Staffskillrequired[i]);
				}
				else
				{
					staffRequirements.skill = TrainingItemTypes.Max;
				}

				// staffNeeded stays null for nodes whose Staff array is empty, so readers must
				// handle a null list.
				if (researchNodeStatus.staffNeeded == null) {
					researchNodeStatus.staffNeeded = new List<ResearchStaffRequirement> ();
				}
				researchNodeStatus.staffNeeded.Add(staffRequirements);
			}
			// The node is keyed by Entryid, not by the dictionary key. A duplicate Entryid throws
			// on Add, and so does calling this method a second time without clearing the map.
			_researchNodeStatus.Add(researchNodeStatus.researchNodeData.Entryid, researchNodeStatus);
		}

		// The profile dictionary is shared by reference, so changes made here are saved with the
		// profile without copying.
		_processingResearch = Singleton<ProfileManager>.Instance.LocalProfileData.ListResearchNodes;
		if(_processingResearch != null)
		{
			foreach(var entry in _processingResearch)
			{
				// Every saved node id must still exist in game data, otherwise the indexer throws
				// a KeyNotFoundException.
				ResearchNodeStatus status = _researchNodeStatus[entry.Value.id];
				GameBoostStatus researchBoost = Singleton<GameBoostsManager>.Instance.GetGameBoostById(status.researchNodeData.Boostid, status.Level);
				
				//If the boost has been completed while the player wasn't on the game, update the node state and set the [CompletedWaitPrize] state.
				if (entry.Value.nodeState == ResearchNodeStates.Processing && researchBoost.HasExpired && researchBoost.HasStarted)
				{
					// A boost that finished while the game was closed leaves the node waiting for
					// its prize instead of still processing.
					status.UpdateNodeState(ResearchNodeStates.CompletedWaitPrize);
				}
				else
				{
					status.UpdateNodeState(entry.Value.nodeState);
				}
				
				//Check if there is staff assigned. If there is, add to used staff manager.
				if(status.researchNodeState == ResearchNodeStates.CompletedWaitPrize || status.researchNodeState == ResearchNodeStates.Processing)
				{
					for(int i = 0; i < entry.Value.staffIds.Length; i++)
					{
						// Empty staff slots are stored as non-positive ids and are skipped.
						// Claiming writes -1 into a slot once its staff is released.
						if(entry.Value.staffIds[i] > 0)
						{
							UsedStaffManager.Instance.Add(entry.Value.staffIds[i], StaffAssignationType.ResearchNode, entry.Value.id);
						}
					}
				}
			}
		}
		else
		{
			// When the profile has no list yet, a new one is created and attached to the profile
			// so that later saves include it.
			_processingResearch = new Dictionary<string, ProfileResearchNodeData>();
			Singleton<ProfileManager>.Instance.LocalProfileData.ListResearchNodes = _processingResearch;
		}
		
		// This subscription is never removed, so calling StartResearchData twice would run the
		// handler twice.
		Singleton<GameBoostsManager>.Instance.OnGameBoostEnd += UpdateNodeStateOnBoostExpiration;
	}
	
	/// <summary>
	/// Method only contains related to initialization of data that queries information about other elements that were loaded
	/// in previous initialization steps.
	/// </summary>
	public void OnPostInitialization()
	{
		//Fill next node id list on status:Now that the list is filled we create the list of next trees for each node.
		foreach (var pair in _researchNodeStatus)
		{
			ResearchNodeStatus nodeStatus = pair.Value;
			ResearchNodesDataEntriesData nodeData = nodeStatus.researchNodeData;

			// This has to run after every status exists, because parents are looked up by id.
			// Dependencies that are unknown, such as "NONE", are skipped.
			var count = nodeData.Nodedependencyid.Length;
			for(int i = 0; i < count; i++)
			{
				ResearchNodeStatus parentNodeStatus;
				if( !_researchNodeStatus.TryGetValue(nodeData.Nodedependencyid[i], out parentNodeStatus) )
				{
					continue;
				}

				// Parent-to-child links are only built here. Calling this method again adds
				// duplicate child ids.
				parentNodeStatus.nextNodeId.Add(nodeStatus.id);
			}
		}
	}

	/// <summary>
	/// Gets the research data of the assigned staffID.
	/// </summary>
	public ResearchNodesDataEntriesData GetRunningResearchDataOfStaff(int staffID)
	{
		// Returns null when the staff is not marked busy on research, even if a saved node still
		// lists their id.
		if(!IsStaffAssignedToResearch(staffID))
		{
			return null;
		}
		
		ResearchNodesDataEntriesData runningResearch = null;
		foreach (var researchNodeData in _processingResearch.Values)
		{
			ResearchNodeStatus nodeStatus = _researchNodeStatus[researchNodeData.id];
			
			for(int i = 0; i < researchNodeData.staffIds.Length; i++)
			{
				if(researchNodeData.staffIds[i] == staffID)
				{
					// There is no break here, so if the staff id appears in several nodes, the
					// last match in iteration order wins.
					runningResearch = nodeStatus.researchNodeData;
				}
			}
		}
		
		return runningResearch;
	}
	
	/// <summary>
	/// Method to update nodes when a boost ended.
	/// </summary>
	void UpdateNodeStateOnBoostExpiration(GameBoostStatus boostStatus)
	{
		// Only the first processing or waiting node is completed. The expired boost passed in is
		// never compared with that node's boost id.
		ProfileResearchNodeData firstRunningResearch = GetFirstRunningOrWaitingForClaimResearchNode();
		
		if(firstRunningResearch != null)
		{
			if(boostStatus.HasExpired)
			{
				ResearchNodeStatus nodeStatus = _researchNodeStatus.TryGetValueWithDefaultReturn(firstRunningResearch.id, null);
				nodeStatus.UpdateNodeState(ResearchNodeStates.CompletedWaitPrize);
			}
		}
		
		if(BoostIndicatorManager.Instance)
		{
			BoostIndicatorManager.Instance.UpdateBoostStatus();
		}
	}
	
	/// <summary>
	/// This function will process through a full topic's ResearchNodes, updating their state and checking a node is a root/leaf node.
	/// </summary>
	/// <param name="topicId">Topic's id.</param>
	/// <param name="saveToProfile">Set as true to save the profile after the update, false otherwise.</param>
	public void UpdateTreeByTopicId(string topicId, bool saveToProfile = true)
	{
		var topicStatus = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(topicId, null);
		if (topicStatus == null)
		{
			GameLog.LogError(string.Format("Unable to update tree for topic with di {0} because it doesn't exists", topicId));
			return;
		}

		// The lock-by-path setting is read once here and passed down the whole recursive walk.
		UpdateTreeByRootId(topicStatus.researchTopicData.Rootnodeid, Singleton<ResearchTopicManager>.Instance.LockByPathEnabled);

		OnUpdatedResearchTree(topicId);

		// Pass false when updating several trees in a batch, to avoid a profile save for each one.
		if (saveToProfile == true)
		{
			//save the current profile
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
	}

	/// <summary>
	///  Recursive function (call it using the root node id) that updates all nodes for the given research tree, while taking into account 
	///  completion status, completed parents and other factors, ensuring all nodes are set to the right state. 
	/// </summary>
	public void UpdateTreeByRootId(string rootNodeId, bool lockByPath)
	{
		ResearchNodeStatus nodeStatus = null;

		if( !_researchNodeStatus.TryGetValue(rootNodeId, out nodeStatus) )
		{
			return;
		}
		
		// first thing to check is that the topic is still valid
		if( !Singleton<ResearchTopicManager>.Instance.IsResearchTopicValid(nodeStatus.researchNodeData.Topicid, false) )
		{
			// An invalid topic sends every node it walks over to Dormant, and the walk still
			// continues into the children.
			if( nodeStatus.researchNodeState != ResearchNodeStates.Dormant )
			{
				GameLog.Log(string.Format("Node with id: {0} has been set to Dormant because is not valid. Previous state: {1}", nodeStatus.id, nodeStatus.researchNodeState));
				nodeStatus.UpdateNodeState(ResearchNodeStates.Dormant);
			}
		}
		else
		{
			// A root only moves out of Dormant. Roots in any other state keep their state.
			if( nodeStatus.IsRoot && nodeStatus.researchNodeState == ResearchNodeStates.Dormant )
			{
				GameLog.Log(string.Format("Node with id {0} has been set to [InList] because it doesn't have parents. Previous state: {1}", nodeStatus.id, nodeStatus.researchNodeState));
				nodeStatus.UpdateNodeState(ResearchNodeStates.InList);
			}
			else
			{
				// All parents being locked by path spreads the lock downward. This works because
				// parents are visited before their children.
				if( lockByPath && nodeStatus.AreAllParentsLockedByPath && nodeStatus.researchNodeState != ResearchNodeStates.LockedByPath )
				{
					GameLog.Log(string.Format("Node with id {0} has been set to [LockedByPath] because all their parents are locked. Previous state: {1}", nodeStatus.id, nodeStatus.researchNodeState));
					nodeStatus.UpdateNodeState(ResearchNodeStates.LockedByPath);
				}
				else if( !lockByPath && nodeStatus.researchNodeState == ResearchNodeStates.LockedByPath )
				{
					// When lock-by-path is turned off, locked nodes fall back to InList if any
					// parent is done, otherwise to Dormant.
					nodeStatus.UpdateNodeState(nodeStatus.IsAnyParentCompleted ? ResearchNodeStates.InList : ResearchNodeStates.Dormant);
				}
			}
			
			var nodeData = nodeStatus.researchNodeData;
			var nodedependencyids = nodeData.Nodedependencyid;
			for(var depId = 0; depId < nodedependencyids.Length; depId++)
			{
				// A "NONE" or empty dependency gives a null parent, which
				// IsCurrentNodeLockedByPath treats as not locked.
				ResearchNodeStatus previousNodestatus = (ROOT_PARENT_NODE_ID.Equals(nodedependencyids[depId]) || string.IsNullOrEmpty(nodedependencyids[depId])) ? null : _researchNodeStatus.TryGetValueWithDefaultReturn(nodedependencyids[depId], null);
				// Completing any single parent is enough to unlock the node; the parents are
				// alternatives, not all required.
				if(ROOT_PARENT_NODE_ID.Equals(nodedependencyids[depId]) || (previousNodestatus != null && previousNodestatus.researchNodeState == ResearchNodeStates.Completed))
				{
					if( nodeStatus.researchNodeState == ResearchNodeStates.Dormant )
					{
						GameLog.Log(string.Format("Node with id {0} has been set to [InList] because previous node is completed. Previous state: {1}", nodeStatus.id, nodeStatus.researchNodeState));
						nodeStatus.UpdateNodeState(ResearchNodeStates.InList);
						// This break skips the lock-by-path check for the node that was just
						// unlocked.
						break;
					}
				}

				// The node is locked when a sibling under the same parent is processing, completed
				// or waiting, so only one branch per fork can be taken.
				if( lockByPath && IsCurrentNodeLockedByPath(previousNodestatus, nodeStatus) )
				{
					nodeStatus.UpdateNodeState(ResearchNodeStates.LockedByPath);
					break;
				}
			}
		}
		
		// update all children
		if( !nodeStatus.IsLeaf )
		{
			// A child shared by several parents is visited once for each parent.
			foreach(var nextNode in nodeStatus.nextNodeId)
			{
				UpdateTreeByRootId(nextNode, lockByPath);
			}
		}
	}
	
	/// <summary>
	/// Determines whether the node is locked by path using the specified parent and current node.
	/// </summary>
	/// <returns><c>true</c> if this instance is current node locked by path the specified parent tree current tree; otherwise, <c>false</c>.</returns>
	bool IsCurrentNodeLockedByPath(ResearchNodeStatus parentNode, ResearchNodeStatus nodeToCheck)
	{
		if (parentNode != null)
		{
			bool isLockedByPath = false;
			foreach(var treeId in parentNode.nextNodeId)
			{
				if (treeId == nodeToCheck.id)
				{
					continue; // skip
				}

				ResearchNodeStatus otherTreeStatus = _researchNodeStatus.TryGetValueWithDefaultReturn(treeId, null);
				// Every sibling id must be present in the status map, otherwise this throws on
				// null.
				switch (otherTreeStatus.researchNodeState)
				{
				case ResearchNodeStates.Processing:
				case ResearchNodeStates.Completed:
				case ResearchNodeStates.CompletedWaitPrize:
					isLockedByPath = true;
					break;
				default:
					break;
				}
				
				//If true then return to avoid  calculating more path comparisons.
				if(isLockedByPath)
				{
					break;
				}
			}
			
			return isLockedByPath;
		}
		else
		{
			return false;
		}
	}
	
	public void AssignHospitalController(HospitalMainViewController controller)
	{
		_hospitalController = controller;
	}
	
	/// <summary>
	/// Gets the first running research node.
	/// </summary>
	/// <returns>The first running research node.</returns>
	public ProfileResearchNodeData GetFirstRunningOrWaitingForClaimResearchNode()
	{
		// With several active entries, the one returned depends on dictionary enumeration order.
		return _processingResearch.Values.FirstOrDefault(w => w.nodeState == ResearchNodeStates.Processing || w.nodeState == ResearchNodeStates.CompletedWaitPrize);
	}
	
	public bool IsResearchNodeActive(string id)
	{
		var researchNode = _processingResearch.TryGetValueWithDefaultReturn(id, null);
		// Only nodes in the profile list can report as active or completed. Nodes that were never
		// started return false.
		return researchNode == null ? false : researchNode.nodeState == ResearchNodeStates.Processing;
	}

	public bool IsResearchNodeCompleted(string id)
	{
		var researchNode = _processingResearch.TryGetValueWithDefaultReturn(id, null);
		return researchNode == null ? false : researchNode.nodeState == ResearchNodeStates.Completed;
	}

	/// <summary>
	/// Claims a research node.
	/// </summary>
	public bool ClaimResearchNode(ProfileResearchNodeData researchNodeData)
	{
		var nodeStatus = _researchNodeStatus[researchNodeData.id];
		var nodeData = nodeStatus.researchNodeData;
		ResearchTopicStatus topicStatus;
		
		if( !Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValue(nodeData.Topicid, out topicStatus) )
		{
			GameLog.LogError(string.Format("Research node contains incorrect research topic id, couldn't find research topic with id {0}", nodeData.Topicid));
			return false;
		}

		// check that the boost is valid to claim the node
		if( !Singleton<GameBoostsManager>.Instance.IsGameBoostCompleted(nodeData.Boostid) && researchNodeData.nodeState != ResearchNodeStates.CompletedWaitPrize)
		{
			GameLog.LogError(string.Format("Boost {0} associated to research node {1} isn't completed", nodeData.Boostid, nodeData.Entryid));
			return false;
		}

		// first things first, notify the game boosts manager that this boost is finished
		Singleton<GameBoostsManager>.Instance.ClaimCompletedGameBoost(nodeData.Boostid);

		// The topic counts as complete only when the claimed node is a leaf; otherwise it goes
		// back to InList.
		topicStatus.UpdateTopicState(nodeStatus.IsLeaf ? ResearchTopicStates.Completed : ResearchTopicStates.InList);
		//Update node state.
		nodeStatus.UpdateNodeState(ResearchNodeStates.Completed);
		topicStatus.AddCompletedNode( nodeStatus.id );
		
		//Check for next trees that are locked and unlock them. This applies only if this node is not a leaf node
		if(!nodeStatus.IsLeaf)
		{
			foreach(string id in nodeStatus.nextNodeId)
			{
				AddTreeNodeAsRecentlyUnlocked(id);
			}
		}
		
		//Release assigned staff if any.
		for(int i = 0; i < researchNodeData.staffIds.Length; i++)
		{
			int staffId = researchNodeData.staffIds[i];
			// The -1 written below makes a second claim skip slots that were already released.
			// Slot id 0 passes this check here but is skipped on load.
			if(staffId >= 0)
			{
				UsedStaffManager.Instance.Remove(staffId, StaffAssignationType.ResearchNode);
				ProfileStaffData staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
				// Requires AssignHospitalController to have been called first, otherwise this
				// throws on null.
				_hospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(staffData);
				
				//Nullify.
				researchNodeData.staffIds[i] = -1;
			}
		}

		OnResearchNodeClaim(nodeData.Entryid);

		//save the current profile
		Singleton<ProfileManager>.Instance.SaveProfile(true);
		
		if(BoostIndicatorManager.Instance)
		{
			BoostIndicatorManager.Instance.UpdateBoostStatus();
		}

		return true;
	}
	
	public int GetReputationRewardForNode(ResearchNodesDataEntriesData nodeData)
	{
		// Worked example: a base reward of 15 with a campaign effect of 1.5 gives 22.5, which
		// rounds up to 23.
		float amount = new LeveledResearchNode(nodeData.Entryid).ReputationReward();
		if( Singleton<ConsumableManager>.Instance.IsCampaignEffectActive() )
		{
			amount *= Singleton<ConsumableManager>.Instance.GetCampaignEffectAmount();
		}
		// Math round to the nearest  upper value:
		return Mathf.CeilToInt(amount);
	}

	/// <summary>
	/// Method called when we want to start the next research.
	/// </summary>
	public bool StartResearchNode(ProfileResearchNodeData researchNodeData)
	{
		// retrieve the nodes from the managers
		var nodeStatus = _researchNodeStatus[researchNodeData.id];
		var nodeData = nodeStatus.researchNodeData;
		ResearchTopicStatus topicStatus;
		
		// retrieve the actual research data
		var leveledNode = new LeveledResearchNode(nodeData.Entryid);
		
		if( !Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValue(nodeData.Topicid, out topicStatus) )
		{
			GameLog.LogError(string.Format("Research node contains incorrect research topic id, couldn't find research topic with id {0}", nodeData.Topicid));
			return false;
		}

		bool hasStaffAndEnergy = HasStaffAndEnergy(researchNodeData);
		// Reaches the checks through the singleton Instance rather than this object; this is the
		// same object if the singleton is unique.
		bool hasResources = Singleton<ResearchNodeManager>.Instance.HasEnoughResources(nodeData);
		bool hasSoftCurrency = Singleton<ResearchNodeManager>.Instance.HasEnoughCurrency(nodeData);
		// All checks run before anything is spent, so a failure leaves staff, resources and
		// currency untouched.
		if( !hasStaffAndEnergy || !hasResources || !hasSoftCurrency )
		{
			GameLog.LogWarning("Trying to start a research node without meeting the staff, energy, currency or resource conditions");
			return false;
		}
		
		//Update node state.
		nodeStatus.UpdateNodeState(ResearchNodeStates.Processing);
		
		//Update topic status.
		topicStatus.UpdateTopicState(ResearchTopicStates.Processing);
		
		// Assign staff
		for(int i = 0; i < researchNodeData.staffIds.Length; i++)
		{
			if(researchNodeData.staffIds[i] >= 0)
			{
				UsedStaffManager.Instance.Add(researchNodeData.staffIds[i], StaffAssignationType.ResearchNode, researchNodeData.id);

				// remove energy from staff
				ProfileStaffData staff = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(researchNodeData.staffIds[i]);
				// The staff energy cost is taken by slot index, so StaffEnergyRequired must be at
				// least as long as staffIds.
				staff.updateEnergy(-1f*leveledNode.StaffEnergyRequired()[i]);
				
				//If the staff is already assigned to a department, unassign it from that.
				var staffDeptData = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(researchNodeData.staffIds[i]);
				if (staffDeptData != null)
				{
					_hospitalController.RemoveStaffFromDepartment(staffDeptData.WingId, staffDeptData.RoomNumber, researchNodeData.staffIds[i]);
				}
				_hospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(staff);
			}
		}
		
		// Remove the research resource costs
		for(int i = 0; i < leveledNode.ResourceAmountRequired().Length; i++)
		{
			// The resource index is cast directly to ResearchResourceType, so the cost array order
			// must match the enum order.
			ResearchResourceType itemType = (ResearchResourceType)i;
			int itemAmount = leveledNode.ResourceAmountRequired()[i];
			Singleton<SlotManager>.Instance.changeInventory(SlotManager.researchItemId(itemType), -itemAmount, Constants.SLOT_ITEMUSE, Constants.SLOT_RESEARCHSCREEN, true, Constants.REASON_RESEARCH);
		} 
		// Remove the research currency costs
		Singleton<SlotManager>.Instance.removeCurrency(leveledNode.CurrencyCost(), CurrencyTypes.SoftCurrency, Constants.REASON_RESEARCH, Constants.SLOT_RESEARCHSCREEN);
		
		//Add necessary reputation
		Singleton<ProfileManager>.Instance.UpdateReputation(GetReputationRewardForNode(nodeData), true, Constants.SLOT_RESEARCHSCREEN, PlayerDataUpdateReasons.Collection);

		//save the current profile so no progress is lost
		Singleton<ProfileManager>.Instance.SaveProfile(true);

		return true;
	}
	
	public bool HasStaffAndEnergy(ProfileResearchNodeData researchNodeData)
	{
		// retrieve the nodes from the managers
		var nodeStatus = _researchNodeStatus[researchNodeData.id];
		var nodeData = nodeStatus.researchNodeData;
		
		// retrieve the actual research data
		var leveledNode = new LeveledResearchNode(nodeData.Entryid);
		return MissionManager.hasStaffAndEnergy(researchNodeData.staffIds, nodeData.Staff, leveledNode.StaffEnergyRequired(), nodeData.Staffskillrequired, leveledNode.StaffSkillLevel());
	}

	public bool IsStaffAssignedToResearch(int staffId)
	{
		return UsedStaffManager.Instance.IsBusy(staffId, StaffAssignationType.ResearchNode);
	}
	
	public bool HasEnoughResources(ResearchNodesDataEntriesData nodeData)
	{
		var leveledNode = new LeveledResearchNode(nodeData.Entryid);
		for(int i = 0; i < leveledNode.ResourceAmountRequired().Length; i++)
		{
			ResearchResourceType itemType = (ResearchResourceType)i;
			int itemAmount = leveledNode.ResourceAmountRequired()[i];
			int playerAmount = Singleton<SlotManager>.Instance.getItemAmount(SlotManager.researchItemId(itemType));
			if( playerAmount < itemAmount )
			{
				return false;
			}
		}
		
		return true;
	}
	
	public bool HasEnoughCurrency(ResearchNodesDataEntriesData nodeData)
	{
		var leveledNode = new LeveledResearchNode(nodeData.Entryid);
		
		return Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency) >= leveledNode.CurrencyCost();
	}
	//To know whether the research node is correctly setup so that it can be started.
	public bool CanStartResearch(ResearchNodesDataEntriesData nodeData)
	{
		// Throws if the node has no profile entry, so the entry must exist before calling.
		var researchNodeData = _processingResearch[nodeData.Entryid];
		bool hasStaffAndEnergy = Singleton<ResearchNodeManager>.Instance.HasStaffAndEnergy(researchNodeData);
		bool hasResources = Singleton<ResearchNodeManager>.Instance.HasEnoughResources(nodeData);
		bool hasCurrency = Singleton<ResearchNodeManager>.Instance.HasEnoughCurrency(nodeData);
		return hasStaffAndEnergy && hasResources && hasCurrency;
	}
	
	//To know whether the research node is completed because player is on another screen other than hospital.
	public void CheckResearchCompletion()
	{
		foreach(var researchNodeData in _processingResearch)
		{
			ResearchNodeStatus nodeStatus = _researchNodeStatus[researchNodeData.Value.id];
			if(nodeStatus.researchNodeState == ResearchNodeStates.Processing)
			{
				// Only the first active boost is checked against this node. Other nodes rely on
				// IsGameBoostCompleted or IsResearchEnded.
				GameBoostStatus boost = Singleton<GameBoostsManager>.Instance.GetFirstActiveGameBoost();
				
				bool completed = Singleton<GameBoostsManager>.Instance.IsGameBoostCompleted(nodeStatus.researchNodeData.Boostid) || nodeStatus.IsResearchEnded;
				
				completed |= boost != null && (boost.boostId == nodeStatus.researchNodeData.Boostid && boost.HasExpired)? true : false;
				if(completed)
				{
					nodeStatus.UpdateNodeState(ResearchNodeStates.CompletedWaitPrize);
				}
			}
		}
	}
}
