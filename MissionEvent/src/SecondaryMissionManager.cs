/*
 * Keeps the player's list of secondary missions, which are side tasks drawn at random from data
 * tables and split into operation missions, which can launch the operation scene, and management
 * missions. startSecondaryMissionData must run first: it loads the data map, prunes stale profile
 * entries, counts each kind and builds the two candidate pools. Activation fills each kind up to a
 * level-based cap from candidates filtered by level window and by recent or concurrent objectives.
 * checkMissionsCompletion advances progress through MissionManager, and giveListMissionReward
 * frees staff, pays out, saves and refills. Mission state lives in the profile records, and two
 * counters track how many of each kind the list holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SecondaryMissionManager : Singleton<SecondaryMissionManager>
{
	/// <summary>
	/// Number of operation-family entries in _inListMissions, including ones already completed and
	/// waiting for their prize; it only drops when a reward is claimed.
	/// </summary>
	private int _currentOperationMissions;
	/// <summary>
	/// Same count for the non-operation (management) entries.
	/// </summary>
	private int _currentManagementMissions;
	/// <summary>
	/// Id of the main mission that gates secondary missions; stays null if the general data has no
	/// such entry.
	/// </summary>
	private string _minMissionId;
	private List<ProfileActiveSecondaryMissionData> _inListMissions;
	private Dictionary<string, SecondaryMissionDataEntriesData> _secondaryMissionsData;
	private List<SecondaryMissionDataEntriesData> _waitingMissions = new List<SecondaryMissionDataEntriesData>();
	/// <summary>
	/// Pools that hold every data entry, split by objective family. They are filled in
	/// startSecondaryMissionData and filtered again on each activation.
	/// </summary>
	private List<SecondaryMissionDataEntriesData> _operationsMissionsData = new List<SecondaryMissionDataEntriesData>();
	private List<SecondaryMissionDataEntriesData> _managementMissionsData = new List<SecondaryMissionDataEntriesData>();
	/// <summary>
	/// Set from outside. HUD updates check it for null, but completing or claiming a mission that
	/// has staff assigned uses it directly.
	/// </summary>
	private HospitalMainViewController _hospitalController;
	/// <summary>
	/// Minutes that must pass after the last claimed operation mission before new operation
	/// missions are added.
	/// </summary>
	private float _timeBetweenOperations;
	/// <summary>
	/// Level for which _secondarymissionConfig was last resolved; starts at 0.
	/// </summary>
	private int _lastLevel;
	/// <summary>
	/// Per-level caps on how many missions of each kind are listed; stays a default object until a
	/// level is resolved.
	/// </summary>
	private SecondaryMissionConfigEntriesData _secondarymissionConfig = new SecondaryMissionConfigEntriesData();

	public List<ProfileActiveSecondaryMissionData> InListMissions
	{
		get
		{
			return _inListMissions;
		}
	}

	public HospitalMainViewController HospitalController
	{
		get
		{
			return _hospitalController;
		}
		set
		{
			_hospitalController = value;
		}
	}

	/// <summary>
	/// Must run before the other members, since they read the data map and the profile list set
	/// here.
	/// </summary>
	public void startSecondaryMissionData()
	{
		_secondaryMissionsData = Singleton<DataManager>.Instance.SecondaryMissionDataMap;
		// Holds the list that the profile property returns; every later add and remove works on
		// this list.
		_inListMissions = Singleton<ProfileManager>.Instance.LocalProfileData.ListSecondaryMissions;
		_currentOperationMissions = 0;
		_currentManagementMissions = 0;
        GeneralDataData minMissionEntry;
        // If the entry is missing, _minMissionId keeps its previous value.
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MissionNeededToShowSecondaryMissions, out minMissionEntry))
		{
			_minMissionId = minMissionEntry.Stringvalue;
		}
		bool removedMissions = false;
		// Walks backwards so RemoveAt does not shift entries that are still to be visited. Entries
		// whose id no longer exists in the data map are dropped, and the rest are counted by kind.
		// For example, ids A (operation), B (management) and C (missing) give counts of 1 and 1,
		// and C is removed.
		for (int missionIndex = _inListMissions.Count - 1; missionIndex >= 0; missionIndex--)
		{
			string id = _inListMissions[missionIndex].id;
			if (_secondaryMissionsData.ContainsKey(id))
			{
				SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[id];
				if (MissionManager.isOperationMission(secondaryMissionDataEntriesData.OBJECTIVEFAMILY))
				{
					_currentOperationMissions++;
				}
				else
				{
					_currentManagementMissions++;
				}
			}
			else
			{
				_inListMissions.RemoveAt(missionIndex);
				removedMissions = true;
			}
		}
		// Saves only when pruning changed the list.
		if (removedMissions)
		{
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
		// Staff on missions that are already completed and waiting for their prize are registered
		// with UsedStaffManager again; only non-negative staff ids are added.
		for (int missionIndex = _inListMissions.Count - 1; missionIndex >= 0; missionIndex--)
		{
			ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = _inListMissions[missionIndex];
			if (profileActiveSecondaryMissionData.missionState == MissionStates.CompletedWaitPrize)
			{
				for (int i = 0; i < profileActiveSecondaryMissionData.staffIds.Length; i++)
				{
					if (profileActiveSecondaryMissionData.staffIds[i] >= 0)
					{
						UsedStaffManager.Instance.Add(profileActiveSecondaryMissionData.staffIds[i], StaffAssignationType.SecondaryMission, profileActiveSecondaryMissionData.id);
					}
				}
			}
		}
        GeneralDataData timeBetweenOperationsEntry;
        // With no entry the cooldown is 0 minutes, so any positive elapsed time passes the check.
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MinToNextOperationSecondaryMission, out timeBetweenOperationsEntry))
		{
			_timeBetweenOperations = timeBetweenOperationsEntry.Floatvalue;
		}
		else
		{
			GameLog.LogError("Couldn't load time between operations for secondary missions");
			_timeBetweenOperations = 0f;
		}
		// Each data entry goes into exactly one of the two pools, chosen by objective family.
		foreach (KeyValuePair<string, SecondaryMissionDataEntriesData> item in _secondaryMissionsData)
		{
			if (MissionManager.isOperationMission(item.Value.OBJECTIVEFAMILY))
			{
				_operationsMissionsData.Add(item.Value);
			}
			else
			{
				_managementMissionsData.Add(item.Value);
			}
		}
	}

	/// <summary>
	/// Picks the last config entry, in list order, whose Minlevel is at or below the player level,
	/// and stops at the first entry above it, so the list is read as sorted by Minlevel. For
	/// example, Minlevels 1, 5 and 10 at level 7 select the 5 entry. The lookup only reruns when
	/// the level differs from _lastLevel, so at level 0 the default config stays.
	/// </summary>
	private void updateSecondaryMissionConfig()
	{
		int level = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
		if (_lastLevel != level)
		{
			_lastLevel = level;
            List<SecondaryMissionConfigEntriesData> secondaryMissionConfig = Singleton<DataManager>.Instance.SecondaryMissionConfig;
			for (int i = 0; i < secondaryMissionConfig.Count; i++)
			{
				if (secondaryMissionConfig[i].Minlevel <= level)
				{
					_secondarymissionConfig = secondaryMissionConfig[i];
					continue;
				}
				break;
			}
		}
	}

	private bool canShowSecondaryMissions()
	{
		// Shown when no gate is set (empty or "none"), or once the gating main mission is Killed
		// or Completed.
		if (_minMissionId == string.Empty || _minMissionId == "none")
		{
			return true;
		}
		MissionStates missionState = Singleton<MissionManager>.Instance.MissionStatus[_minMissionId].missionState;
		if (missionState == MissionStates.Killed || missionState == MissionStates.Completed)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries to add both kinds and saves once if either added anything.
	/// </summary>
	public void checkNewMissionsActivation()
	{
		if (!canShowSecondaryMissions())
		{
			return;
		}
		bool missionsAdded = checkNewOperationMissionsActivation();
		// |= still evaluates the management check when operations already added missions, which ||
		// would skip.
		missionsAdded |= checkNewManagementMissionsActivation();
		if (missionsAdded)
		{
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
	}

	private bool checkNewOperationMissionsActivation()
	{
		updateSecondaryMissionConfig();
		bool result = false;
		// Operation missions are only added after the cooldown since the last claimed operation
		// mission. For example, with 30 minutes configured and the last claim 20 minutes ago,
		// nothing is added; at 31 minutes the list fills up to Operationmissionsamount.
		if ((Singleton<TimeManager>.Instance.CurrentTime - Singleton<ProfileManager>.Instance.LocalProfileData.getLastOperationSecondaryMissionTime()).TotalMinutes > (double)_timeBetweenOperations)
		{
			// Each successful add increments _currentOperationMissions, which ends the loop at the
			// cap. A failed add breaks out, because the pool has no eligible entry and would stay
			// empty on every retry.
			while (_currentOperationMissions < _secondarymissionConfig.Operationmissionsamount)
			{
				if (addOneOperationMissionToList())
				{
					result = true;
					continue;
				}
				break;
			}
		}
		return result;
	}

	private bool checkNewManagementMissionsActivation()
	{
		updateSecondaryMissionConfig();
		bool result = false;
		// No cooldown applies here; the list fills up to Managementmissionsamount or stops when no
		// candidate is eligible.
		while (_currentManagementMissions < _secondarymissionConfig.Managementmissionsamount)
		{
			if (addOneManagementMissionToList())
			{
				result = true;
				continue;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Fills the given list with operation entries that are open at the current level and whose
	/// objective is not blocked. Blocked objectives are those of operation-family missions in the
	/// main MissionManager list, plus the objective of the last claimed operation secondary
	/// mission.
	/// </summary>
	private void getGreenlightOperationMissions(List<SecondaryMissionDataEntriesData> greenlightMissions)
	{
		// Used as a set. Assigning through the indexer lets an objective be blocked twice without
		// the exception that Dictionary.Add would throw.
		Dictionary<string, bool> blockedObjectiveIds = new Dictionary<string, bool>();
		for (int i = 0; i < Singleton<MissionManager>.Instance.InListMissions.Count; i++)
		{
			MissionStatus missionStatus = Singleton<MissionManager>.Instance.MissionStatus[Singleton<MissionManager>.Instance.InListMissions[i].id];
			if (MissionManager.isOperationMission(missionStatus.missionData.OBJECTIVEFAMILY))
			{
				blockedObjectiveIds[missionStatus.missionData.Objectiveid] = true;
			}
		}
		blockedObjectiveIds[Singleton<ProfileManager>.Instance.LocalProfileData.LastOperationTypeSecondaryMission] = true;
		int level = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
		for (int j = 0; j < _operationsMissionsData.Count; j++)
		{
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _operationsMissionsData[j];
			// The level window is Unlocklevel <= level < Dropofflevel; for example, unlock 3 and
			// drop-off 8 make the entry eligible at levels 3 to 7.
			if (secondaryMissionDataEntriesData.Unlocklevel <= level && secondaryMissionDataEntriesData.Dropofflevel > level)
			{
				string objectiveid = secondaryMissionDataEntriesData.Objectiveid;
				if (!blockedObjectiveIds.ContainsKey(objectiveid))
				{
					greenlightMissions.Add(_operationsMissionsData[j]);
				}
			}
		}
	}

	/// <summary>
	/// Picks one eligible operation entry uniformly at random and appends a new InList record for
	/// it. Returns false and adds nothing when no entry is eligible.
	/// </summary>
	private bool addOneOperationMissionToList()
	{
		List<SecondaryMissionDataEntriesData> greenlightMissions = new List<SecondaryMissionDataEntriesData>();
		getGreenlightOperationMissions(greenlightMissions);
		if (greenlightMissions.Count == 0)
		{
			GameLog.LogError("Empty operation list for secondary missions, ignore mission creation");
			return false;
		}
		// Random.Range with int arguments excludes the upper bound, so the index is valid for any
		// non-empty list.
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = greenlightMissions[UnityEngine.Random.Range(0, greenlightMissions.Count)];
		ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = new ProfileActiveSecondaryMissionData();
		profileActiveSecondaryMissionData.id = secondaryMissionDataEntriesData.Entryid;
		// For Local amount types, the current value is stored as the baseline that later progress
		// checks receive as initialAmount.
		if (secondaryMissionDataEntriesData.OBJECTIVEAMOUNTTYPE == ObjectiveAmountType.Local)
		{
			profileActiveSecondaryMissionData.initialAmount = MissionManager.getDataValue(secondaryMissionDataEntriesData.OBJECTIVEFAMILY, secondaryMissionDataEntriesData.Objectiveid);
		}
		profileActiveSecondaryMissionData.objectiveProgress = 0;
		profileActiveSecondaryMissionData.missionState = MissionStates.InList;
		// Variant indices for the title and for each operation slot are rolled once and stored, so
		// the same text and operations are used whenever the mission is shown or launched.
		profileActiveSecondaryMissionData.textToUseNumber = UnityEngine.Random.Range(0, secondaryMissionDataEntriesData.Missiontitle.Length);
		profileActiveSecondaryMissionData.operation1Number = UnityEngine.Random.Range(0, secondaryMissionDataEntriesData.Operationid1st.Length);
		profileActiveSecondaryMissionData.operation2Number = UnityEngine.Random.Range(0, secondaryMissionDataEntriesData.Operationid2nd.Length);
		profileActiveSecondaryMissionData.operation3Number = UnityEngine.Random.Range(0, secondaryMissionDataEntriesData.Operationid3rd.Length);
		_inListMissions.Add(profileActiveSecondaryMissionData);
		// The counter must rise with each add, or the fill loop in
		// checkNewOperationMissionsActivation would never reach its cap.
		_currentOperationMissions++;
		if (_hospitalController != null)
		{
			_hospitalController.HudLogic.updateListMissionCount();
		}
		Singleton<AnalyticsManager>.Instance.GameMissionStarted(secondaryMissionDataEntriesData.Entryid, "NONE", AnalyticsManager.MissionTypeIdentifier.Secondary, secondaryMissionDataEntriesData.OBJECTIVEFAMILY, secondaryMissionDataEntriesData.Objectiveid);
		return true;
	}

	/// <summary>
	/// Blocks every management family already in the secondary list and each family the profile
	/// records as last claimed. It then keeps entries inside the level window whose family is not
	/// blocked. The list is re-read on every call, so a mission added in the fill loop blocks its
	/// own family for the next pick.
	/// </summary>
	private void getGreenlightManagementMissions(List<SecondaryMissionDataEntriesData> greenlightMissions)
	{
		Dictionary<ObjectiveFamily, bool> blockedFamilies = new Dictionary<ObjectiveFamily, bool>();
		for (int i = 0; i < _inListMissions.Count; i++)
		{
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[_inListMissions[i].id];
			if (!MissionManager.isOperationMission(secondaryMissionDataEntriesData.OBJECTIVEFAMILY))
			{
				blockedFamilies[secondaryMissionDataEntriesData.OBJECTIVEFAMILY] = true;
			}
		}
		List<ObjectiveFamily> lastManagementSecondaryMission = Singleton<ProfileManager>.Instance.LocalProfileData.LastManagementSecondaryMission;
		for (int j = 0; j < lastManagementSecondaryMission.Count; j++)
		{
			blockedFamilies[lastManagementSecondaryMission[j]] = true;
		}
		int level = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
		for (int k = 0; k < _managementMissionsData.Count; k++)
		{
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _managementMissionsData[k];
			// Same level window as for operations, written as its negation.
			if (secondaryMissionDataEntriesData.Unlocklevel > level || secondaryMissionDataEntriesData.Dropofflevel <= level)
			{
				continue;
			}
			if (!blockedFamilies.ContainsKey(secondaryMissionDataEntriesData.OBJECTIVEFAMILY))
			{
				greenlightMissions.Add(_managementMissionsData[k]);
			}
		}
	}

	/// <summary>
	/// Works like the operation version, but rolls only a title variant and no operation indices.
	/// </summary>
	private bool addOneManagementMissionToList()
	{
		List<SecondaryMissionDataEntriesData> greenlightMissions = new List<SecondaryMissionDataEntriesData>();
		getGreenlightManagementMissions(greenlightMissions);
		if (greenlightMissions.Count == 0)
		{
			GameLog.LogError("Empty management list for secondary missions, ignore mission creation");
			return false;
		}
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = greenlightMissions[UnityEngine.Random.Range(0, greenlightMissions.Count)];
		ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = new ProfileActiveSecondaryMissionData();
		profileActiveSecondaryMissionData.id = secondaryMissionDataEntriesData.Entryid;
		if (secondaryMissionDataEntriesData.OBJECTIVEAMOUNTTYPE == ObjectiveAmountType.Local)
		{
			profileActiveSecondaryMissionData.initialAmount = MissionManager.getDataValue(secondaryMissionDataEntriesData.OBJECTIVEFAMILY, secondaryMissionDataEntriesData.Objectiveid);
		}
		profileActiveSecondaryMissionData.objectiveProgress = 0;
		profileActiveSecondaryMissionData.missionState = MissionStates.InList;
		profileActiveSecondaryMissionData.textToUseNumber = UnityEngine.Random.Range(0, secondaryMissionDataEntriesData.Missiontitle.Length);
		_inListMissions.Add(profileActiveSecondaryMissionData);
		_currentManagementMissions++;
		if (_hospitalController != null)
		{
			_hospitalController.HudLogic.updateListMissionCount();
		}
		Singleton<AnalyticsManager>.Instance.GameMissionStarted(secondaryMissionDataEntriesData.Entryid, "NONE", AnalyticsManager.MissionTypeIdentifier.Secondary, secondaryMissionDataEntriesData.OBJECTIVEFAMILY, secondaryMissionDataEntriesData.Objectiveid);
		return true;
	}

	/// <summary>
	/// Advances every listed mission that is not yet waiting for its prize, and marks newly
	/// finished ones. Returns whether any mission finished during this call.
	/// </summary>
	public bool checkMissionsCompletion()
	{
		bool forceSave = false;
		bool result = false;
		for (int missionIndex = _inListMissions.Count - 1; missionIndex >= 0; missionIndex--)
		{
			ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = _inListMissions[missionIndex];
			SecondaryMissionDataEntriesData missionConfig = _secondaryMissionsData[profileActiveSecondaryMissionData.id];
			if (profileActiveSecondaryMissionData.missionState == MissionStates.CompletedWaitPrize)
			{
				continue;
			}
			// MissionManager updates the baseline and progress fields in place through ref, and
			// may raise forceSave.
			if (checkCompletion(missionConfig, ref profileActiveSecondaryMissionData.initialAmount, ref profileActiveSecondaryMissionData.objectiveProgress, ref forceSave))
			{
				result = true;
				completeListMission(profileActiveSecondaryMissionData);
			}
		}
		if (_hospitalController)
		{
			_hospitalController.HudLogic.updateReadyToClaimIcons();
		}
		// While secondary missions are gated, nothing is refilled or saved here, even if progress
		// changed.
		if (!canShowSecondaryMissions())
		{
			return result;
		}
		// The activation call comes first, so || cannot skip it when result or forceSave is
		// already true. Only operation missions are refilled here.
		if (checkNewOperationMissionsActivation() || result || forceSave)
		{
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
		return result;
	}

	/// <summary>
	/// Marks the mission as waiting for its prize. For each non-negative staff id, it registers the
	/// staff as busy, removes them from any department and notifies the energy regenerator. Needs
	/// _hospitalController whenever a staff id is set, and does not save.
	/// </summary>
	private void completeListMission(ProfileActiveSecondaryMissionData activeMissionData)
	{
		activeMissionData.missionState = MissionStates.CompletedWaitPrize;
		for (int i = 0; i < activeMissionData.staffIds.Length; i++)
		{
			if (activeMissionData.staffIds[i] >= 0)
			{
				UsedStaffManager.Instance.Add(activeMissionData.staffIds[i], StaffAssignationType.SecondaryMission, activeMissionData.id);
				ProfileStaffData staffProfileDataByID = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(activeMissionData.staffIds[i]);
				ProfileDepartmentData departmentStaffIsAssignedTo = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(activeMissionData.staffIds[i]);
				if (departmentStaffIsAssignedTo != null)
				{
					_hospitalController.RemoveStaffFromDepartment(departmentStaffIsAssignedTo.WingId, departmentStaffIsAssignedTo.RoomNumber, activeMissionData.staffIds[i]);
				}
				_hospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(staffProfileDataByID);
			}
		}
	}

	private bool checkCompletion(SecondaryMissionDataEntriesData missionConfig, ref int initialAmount, ref int objectiveProgress, ref bool forceSave)
	{
		return Singleton<MissionManager>.Instance.checkCompletition(missionConfig.Entryid, missionConfig.OBJECTIVEFAMILY, missionConfig.Objectiveid, missionConfig.OBJECTIVEAMOUNTTYPE, missionConfig.OBJECTIVEAMOUNTDIRECTION, missionConfig.Objectiveamount, ref initialAmount, ref objectiveProgress, ref forceSave);
	}

	/// <summary>
	/// Missionrewardtype and Missionrewardamount are parallel arrays read by index. Only reputation
	/// gets the staff bonus, which adds the amount times the factor, rounded. For example, 40 with
	/// a factor of 0.25 gives 40 + 10 = 50.
	/// </summary>
	private void giveReward(SecondaryMissionDataEntriesData missionConfig, float rewardAmountBonusFactor)
	{
		for (int i = 0; i < missionConfig.Missionrewardtype.Length; i++)
		{
			MissionRewardType missionRewardType = Constants.ParseEnum<MissionRewardType>(missionConfig.Missionrewardtype[i]);
			int rewardAmount = MissionManager.ParseRewardAmount(missionRewardType, missionConfig.Missionrewardamount[i]);
			string rewardId = MissionManager.ParseRewardId(missionRewardType, missionConfig.Missionrewardamount[i]);
			if (missionRewardType == MissionRewardType.Reputation)
			{
				rewardAmount += Constants.RoundToClosestInt((float)rewardAmount * rewardAmountBonusFactor);
			}
			Singleton<MissionManager>.Instance.giveReward(ref rewardAmount, missionRewardType, rewardId, missionConfig.Entryid, null, Constants.REASON_REWARD_MISSION);
		}
	}

	/// <summary>
	/// Claims a waiting mission. The counter for its kind drops, and the profile records when and
	/// which operation objective, or which management family, was last claimed; these values feed
	/// the cooldown and blocking filters. Staff are released, the record is removed, analytics are
	/// logged, rewards are paid with the stored skill bonus, the profile is saved, and activation
	/// runs again to fill the freed slot.
	/// </summary>
	public void giveListMissionReward(ProfileActiveSecondaryMissionData missionData)
	{
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
		if (MissionManager.isOperationMission(secondaryMissionDataEntriesData.OBJECTIVEFAMILY))
		{
			_currentOperationMissions--;
			// The operation timestamp becomes the current time, so the refill at the end finds the
			// elapsed time near zero and normally adds no operation mission; management slots can
			// refill at once.
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveLastOperationSecondaryMissionValues(Singleton<TimeManager>.Instance.CurrentTime, secondaryMissionDataEntriesData.Objectiveid);
		}
		else
		{
			_currentManagementMissions--;
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveLastManagementFamily(secondaryMissionDataEntriesData.OBJECTIVEFAMILY);
		}
		for (int i = 0; i < missionData.staffIds.Length; i++)
		{
			int staffId = missionData.staffIds[i];
			if (staffId >= 0)
			{
				UsedStaffManager.Instance.Remove(staffId, StaffAssignationType.SecondaryMission);
				ProfileStaffData staffProfileDataByID = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
				_hospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(staffProfileDataByID);
			}
		}
		_inListMissions.Remove(missionData);
		if (_hospitalController)
		{
			_hospitalController.HudLogic.updateListMissionCount();
		}
		Singleton<AnalyticsManager>.Instance.GameMissionClaim(secondaryMissionDataEntriesData.Entryid, "NONE", GroupType.Secondary, secondaryMissionDataEntriesData.Missionrewardtype, secondaryMissionDataEntriesData.Missionrewardamount, AnalyticsManager.MissionTypeIdentifier.Secondary, true, secondaryMissionDataEntriesData.OBJECTIVEFAMILY, secondaryMissionDataEntriesData.Objectiveid);
		giveReward(secondaryMissionDataEntriesData, missionData.totalStaffSkillBonusFactor);
		Singleton<ProfileManager>.Instance.SaveProfile(true);
		// Runs after the counters drop, so the freed slot counts as open.
		checkNewMissionsActivation();
	}

	public CallToActionType getCallToActionType(SecondaryMissionDataEntriesData missionData)
	{
		return MissionManager.getCallToActionType(missionData.OBJECTIVEFAMILY, missionData.Objectiveid);
	}

	public int GetMissionReputation(SecondaryMissionDataEntriesData data)
	{
		for (int i = 0; i < data.Missionrewardtype.Length; i++)
		{
			MissionRewardType missionRewardType = Constants.ParseEnum<MissionRewardType>(data.Missionrewardtype[i]);
			if (missionRewardType == MissionRewardType.Reputation)
			{
				return MissionManager.ParseRewardAmount(missionRewardType, data.Missionrewardamount[i]);
			}
		}
		return 0;
	}

	/// <summary>
	/// Formats progress as "current/target", for example "3/10". A mission waiting for its prize
	/// shows the target on both sides.
	/// </summary>
	public string getProgressText(ProfileActiveSecondaryMissionData missionData)
	{
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
		int objectiveProgress = missionData.objectiveProgress;
		int objectiveamount = secondaryMissionDataEntriesData.Objectiveamount;
		if (missionData.missionState == MissionStates.CompletedWaitPrize)
		{
			objectiveProgress = objectiveamount;
		}
		return objectiveProgress.ToString() + "/" + objectiveamount;
	}

	/// <summary>
	/// Returns the fraction done, for example 0.3 for 3 of 10, or 1 for a mission waiting for its
	/// prize.
	/// </summary>
	public float getProgress(ProfileActiveSecondaryMissionData missionData)
	{
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
		int objectiveProgress = missionData.objectiveProgress;
		int objectiveamount = secondaryMissionDataEntriesData.Objectiveamount;
		if (missionData.missionState == MissionStates.CompletedWaitPrize)
		{
			return 1f;
		}
		return (float)objectiveProgress / (float)objectiveamount;
	}

	/// <summary>
	/// Counts the listed missions that are waiting for their prize.
	/// </summary>
	public int missionsReadyToClaim()
	{
		int readyCount = 0;
		for (int i = _inListMissions.Count - 1; i >= 0; i--)
		{
			ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = _inListMissions[i];
			if (profileActiveSecondaryMissionData.missionState == MissionStates.CompletedWaitPrize)
			{
				readyCount++;
			}
		}
		return readyCount;
	}

	/// <summary>
	/// Operate actions open the operation scene for this mission; every other type goes to
	/// MissionManager.
	/// </summary>
	public void TriggerCallToActionMethod(CallToActionType type, ProfileActiveSecondaryMissionData missionData, bool fromNarrative, string Objectiveid)
	{
		if (type == CallToActionType.Operate)
		{
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
			// Enum.Parse throws if Objectiveid names no OperationTypes value.
			OperationTypes operationType = (OperationTypes)Enum.Parse(typeof(OperationTypes), Objectiveid);
			OperationMainViewModel operationMainViewModel = new OperationMainViewModel();
			operationMainViewModel.operationType = operationType;
			operationMainViewModel.difficulty = secondaryMissionDataEntriesData.Difficulty;
			operationMainViewModel.reputation = GetMissionReputation(secondaryMissionDataEntriesData);
			// The stored variant indices choose one id per slot. A "None" second id means one
			// operation, and the third slot is only checked when the second is set. For example, a
			// second id "X" and a third "None" give two ids.
			int operationCount = 1;
			if (secondaryMissionDataEntriesData.Operationid2nd[missionData.operation2Number] != "None")
			{
				operationCount = 2;
				if (secondaryMissionDataEntriesData.Operationid3rd[missionData.operation3Number] != "None")
				{
					operationCount = 3;
				}
			}
			string[] requiredOperationIds = new string[operationCount];
			requiredOperationIds[0] = secondaryMissionDataEntriesData.Operationid1st[missionData.operation1Number];
			if (1 < operationCount)
			{
				requiredOperationIds[1] = secondaryMissionDataEntriesData.Operationid2nd[missionData.operation2Number];
				if (2 < operationCount)
				{
					requiredOperationIds[2] = secondaryMissionDataEntriesData.Operationid3rd[missionData.operation3Number];
				}
			}
			operationMainViewModel.operationEntryId = missionData.id;
			operationMainViewModel.requiredOperationsID = requiredOperationIds;
			operationMainViewModel.requiredOperationsDescriptions = secondaryMissionDataEntriesData.Briefdescription;
			operationMainViewModel.missionTypeIdentifier = AnalyticsManager.MissionTypeIdentifier.Secondary;
			operationMainViewModel.needsStaffEnergy = needsStaffEnergy(secondaryMissionDataEntriesData);
			// One array holding "None" is shared by all four unlocked-reward fields.
			string[] noUnlockedRewards = new string[1];
			noUnlockedRewards[0] = "None";
			operationMainViewModel.unlockedRewardsImgPath = noUnlockedRewards;
			operationMainViewModel.unlockedRewardsImgBundles = noUnlockedRewards;
			operationMainViewModel.unlockedRewardsDescLocKey = noUnlockedRewards;
			operationMainViewModel.unlockedContentType = noUnlockedRewards;
			// Records which menu to return to after the operation.
			Singleton<SceneTransitionManager>.Instance.menuBeforeOperation = (fromNarrative ? MenuBeforeOperationEnum.Narrative : MenuBeforeOperationEnum.Missions);
			StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, operationMainViewModel));
		}
		else
		{
			Singleton<MissionManager>.Instance.TriggerCallToActionMethod(type, fromNarrative, Objectiveid, null);
		}
	}

	public bool canStartSecondaryMission(ProfileActiveSecondaryMissionData missionData)
	{
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
		if (!MissionManager.hasStaffAndEnergy(missionData.staffIds, secondaryMissionDataEntriesData.Staff, secondaryMissionDataEntriesData.Staffenergyrequired, secondaryMissionDataEntriesData.Staffskillrequired, secondaryMissionDataEntriesData.Staffskilllevelrequired))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Subtracts Staffenergyrequired[i] from the staff in slot i, so staff slots and energy entries
	/// line up by index. Returns true if any slot held staff; the profile is saved either way.
	/// </summary>
	public bool useEnergyForMission(ProfileActiveSecondaryMissionData missionData)
	{
		bool result = false;
		SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[missionData.id];
		for (int i = 0; i < missionData.staffIds.Length; i++)
		{
			if (missionData.staffIds[i] >= 0)
			{
				ProfileStaffData staffProfileDataByID = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(missionData.staffIds[i]);
				staffProfileDataByID.updateEnergy(-1 * secondaryMissionDataEntriesData.Staffenergyrequired[i]);
				result = true;
			}
		}
		Singleton<ProfileManager>.Instance.SaveProfile(true);
		return result;
	}

	public bool isStaffAssignedToSecondaryMission(int id)
	{
		return UsedStaffManager.Instance.IsBusy(id, StaffAssignationType.SecondaryMission);
	}

	/// <summary>
	/// Returns the data of a listed mission that holds this staff id, with its title variant in
	/// numberToUse. Returns null and 0 when the staff is not marked busy for secondary missions.
	/// </summary>
	public SecondaryMissionDataEntriesData getSecondaryMissionDataOfStaff(int id, out int numberToUse)
	{
		numberToUse = 0;
		if (!isStaffAssignedToSecondaryMission(id))
		{
			return null;
		}
		SecondaryMissionDataEntriesData result = null;
		for (int i = 0; i < _inListMissions.Count; i++)
		{
			ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = _inListMissions[i];
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[profileActiveSecondaryMissionData.id];
			for (int j = 0; j < profileActiveSecondaryMissionData.staffIds.Length; j++)
			{
				if (profileActiveSecondaryMissionData.staffIds[j] == id)
				{
					result = secondaryMissionDataEntriesData;
					numberToUse = profileActiveSecondaryMissionData.textToUseNumber;
					// break only leaves the inner loop, so if several missions list the id, the
					// last one in list order wins.
					break;
				}
			}
		}
		return result;
	}

	private bool needsStaffEnergy(SecondaryMissionDataEntriesData missionData)
	{
		return MissionManager.needsStaffEnergy(missionData.Staff, missionData.Staffenergyrequired);
	}

	/// <summary>
	/// Completes every listed entry whose data Entryid matches, without checking progress. Does not
	/// save or refresh the HUD.
	/// </summary>
	public void forceCompleteListMission(string missionId)
	{
		for (int missionIndex = _inListMissions.Count - 1; missionIndex >= 0; missionIndex--)
		{
			ProfileActiveSecondaryMissionData profileActiveSecondaryMissionData = _inListMissions[missionIndex];
			SecondaryMissionDataEntriesData secondaryMissionDataEntriesData = _secondaryMissionsData[profileActiveSecondaryMissionData.id];
			if (secondaryMissionDataEntriesData.Entryid == missionId)
			{
				completeListMission(profileActiveSecondaryMissionData);
			}
		}
	}
}
