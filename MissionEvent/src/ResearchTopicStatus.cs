using System;
using System.Collections.Generic;

using UnityEngine;
using SelriNex.Unity.Helpers.Serialization;
using SelriNex.Unity.Helpers;


/// <summary>
/// Keeps the status of an individual research topic, where ResearchNodes are the branching routes for a player to build a research tree.
/// ProfileResearchTopicData manages player achievement data.
/// </summary>
public class ResearchTopicStatus
{
	public string id;
	public int treeLevel;
	public List<string> currentCompletedPath;
	public ResearchTopicStates state;
	public ResearchTopicDataEntriesData researchTopicData;
	
	public ResearchTopicStatus()
	{
		treeLevel = 1;
		currentCompletedPath = new List<string>();
		state = ResearchTopicStates.Dormant;
	}

	/// <summary>
	/// Returns TRUE if this topic has been reset, FALSE otherwise. This also becomes FALSE when the topic is started again.
	/// </summary>
	public bool HasBeenReset
	{
		get
		{
			var topicData = Singleton<ResearchTopicManager>.Instance.ProcessingTopics.TryGetValueWithDefaultReturn(id, null);
			return topicData != null && topicData.hasBeenReset;
		}
	}

	
	//Adds the specified node to the current completed path, so that player knows where it's at.
	public void AddCompletedNode(string nodeId)
	{
		// Nodes already on the path are not added again. The Count check is redundant, since
		// IndexOf on an empty list returns -1.
		if(currentCompletedPath.Count == 0 || currentCompletedPath.IndexOf(nodeId) == -1)
		{
			currentCompletedPath.Add(nodeId);
			// A profile topic loaded at start shares this very list; one created later has its own.
			ProfileResearchTopicData researchTopic = Singleton<ProfileManager>.Instance.LocalProfileData.ListResearchTopics.TryGetValueWithDefaultReturn(id, null);
			if( researchTopic != null && researchTopic.currentCompletedPath != currentCompletedPath )
			{
				researchTopic.currentCompletedPath.Add(nodeId);
			}
			//save the current profile
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
	}

	/// <summary>
	/// Updates the state of the topic and saves it to the game's local profile.
	/// </summary>
	/// <param name="newTopicState">New topic state.</param>
	public void UpdateTopicState(ResearchTopicStates newTopicState)
	{
		state = newTopicState;
		// Writes this status straight to the local profile, but does not save the profile.
		Singleton<ProfileManager>.Instance.LocalProfileData.changeResearchTopicState(id, this);
	}
}

/// <summary>
/// Keeps a player's research topic data. It is used to understand where a player is at in a particular research tree,
/// and it is created (dictionary value) when the player unlocks the top-most ResearchNode — Identified by its Topicid.
/// </summary>
public class ProfileResearchTopicData
{
	public string id;
	public List<string> currentCompletedPath;
	public int treeLevel;
	public ResearchTopicStates state;

	/// <summary>
	/// Stores the total amount of times this topic has been activated, i.e. it has been in the InList and/or Active state. 
	/// </summary>
	public int timesActive;

	/// <summary>
	///  Used to mark this topic as "reset". This ensures that once someone has reset it, we can display a simple message next to its nodes or show a toast.
	/// </summary>
	public bool hasBeenReset;
	
	public ProfileResearchTopicData()
	{
		treeLevel = 1; 
		currentCompletedPath = new List<string>();
		state = ResearchTopicStates.Dormant;
		hasBeenReset = false;
	}

	public ProfileResearchTopicData(string id)
	{
		this.id = id;
		treeLevel = 1;
		currentCompletedPath = new List<string>();
		state = ResearchTopicStates.Dormant;
		hasBeenReset = false;
	}
} 

public class ResearchTopicValidator
{
	LocalProfileData profileData;
	
	public ResearchTopicValidator(LocalProfileData profileData)
	{
		this.profileData = profileData;
	}
	
	bool IsLockedByLevel(ResearchTopicDataEntriesData researchData)
	{
		// Locked while the player level is strictly below the required level; an equal level
		// unlocks.
		return researchData.Playerlevelunlock > profileData.PlayerRankAndLevel.Level;
	}
	
	bool IsLockedByDepartment(ResearchTopicDataEntriesData researchData, bool checkNextResearchDeptLevel = false)
	{
		if(researchData.Departmenttypeunlock == null || researchData.Departmenttypeunlock.Length == 0)
		{
			return false;
		}
		
		// Departmenttypeunlock and Departmentlevelunlock are paired by index. The strings must
		// parse as integers, otherwise int.Parse throws.
		for(int i = 0; i < researchData.Departmenttypeunlock.Length; i++)
		{
			// A department type of 0 means no department is required for this slot.
			if(int.Parse(researchData.Departmenttypeunlock[i]) == 0)
			{
				continue;
			}
			
			DepartmentType currentDepartmentType = (DepartmentType)int.Parse(researchData.Departmenttypeunlock[i]);
			int wantedDepartmentLevel = researchData.Departmentlevelunlock[i];
			ProfileDepartmentData departmentData= profileData.DepartmentsOwned.Find(w => w.Type == currentDepartmentType);
			if(departmentData == null)
			{
				// A required department that the player does not own locks the topic.
				return true;
			}
			
			int currentDepartmentLevel = departmentData.Level;
			// Lets callers ask whether the topic would unlock after one more Research department
			// level, for example level 2 counted as 3.
			if(checkNextResearchDeptLevel && departmentData.Type == DepartmentType.RESEARCH_DEPT)
			{
				++currentDepartmentLevel;
			}
			
			if( currentDepartmentLevel < researchData.Departmentlevelunlock[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsValid(ResearchTopicDataEntriesData researchData, bool checkNextResearchDeptLevel = false)
	{
		return !IsLockedByLevel(researchData) && 
			!IsLockedByDepartment(researchData, checkNextResearchDeptLevel);
	}
}
