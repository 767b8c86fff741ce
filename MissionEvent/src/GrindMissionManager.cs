/*
 * Runs the daily grind operation missions. It loads the mission config table grouped by department
 * and keeps its active list in sync with the player's saved profile. It creates one mission at a
 * time for a registered grind room and checks completion through MissionManager. It then pays out
 * or dismisses missions, releasing the staff attached to them. Three lookup tables index the
 * active list: room to mission, entry id to room, and entry id to deadline. starGrindMissionData
 * must run before the other members, because it sets the active list and the config map that
 * nearly every method reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrindMissionManager : Singleton<GrindMissionManager>
{
	/// <summary>
	/// Set in starGrindMissionData to the number of saved missions still found in the config, and
	/// incremented for each mission created afterwards.
	/// </summary>
	private int _currentOperationMissions;
	/// <summary>
	/// Holds the same list object as the profile's ListGrindMissions, so adds and removes here are
	/// what SaveProfile writes.
	/// </summary>
	private List<ProfileActiveGrindMissionData> _inListAllMissions;

	/// <summary>
	/// Room number to the active mission shown in that room; a newly created mission replaces any
	/// earlier entry for its room.
	/// </summary>
	private Dictionary<int, ProfileActiveGrindMissionData> _inListMissionDataByRoom = new Dictionary<int, ProfileActiveGrindMissionData>();
	/// <summary>
	/// Entry id to config row, taken from DataManager; lookups here throw for ids that are not in
	/// the config.
	/// </summary>
	private Dictionary<string, GrindMissionsDataEntriesData> _grindMissionsDataMap;
	/// <summary>
	/// Every row of the config map, copied once in starGrindMissionData and only read by
	/// getGreenlightOperationMissions.
	/// </summary>
	private List<GrindMissionsDataEntriesData> _dailyGrindMissionsData = new List<GrindMissionsDataEntriesData>();
	/// <summary>
	/// Keyed by the nameof() string of a DepartmentType; addOneOperationMissionToList draws random
	/// missions from the list under the requested department.
	/// </summary>
	private Dictionary<string, List<GrindMissionsDataEntriesData>> _grindDataByRoom = new Dictionary<string, List<GrindMissionsDataEntriesData>>();
	private GrindMissionsDataEntriesData _grindMissionConfig = new GrindMissionsDataEntriesData();
	/// <summary>
	/// Staff ids held by missions that are complete and waiting for their prize; only the keys
	/// matter and every value is true.
	/// </summary>
	private Dictionary<int, bool> _usedStaff = new Dictionary<int, bool>();
	private HospitalMainViewController _hospitalController;
	private List<DailyGrindRoom> _grindRooms = new List<DailyGrindRoom>();
	/// <summary>
	/// Entry id to the time after which the mission stops waiting; GetMaxTimeByMissionGrind reads
	/// it.
	/// </summary>
	private Dictionary<string, DateTime> _grindMissionByMaxTime = new Dictionary<string, DateTime>();
	/// <summary>
	/// Entry id to room number; because the key is the entry id, two rooms running the same entry
	/// share one slot.
	/// </summary>
	private Dictionary<string, int> _roomNumberByMission = new Dictionary<string, int>();

	private float _timeSinceLastAlertSfxTrigger;
	/// <summary>
	/// Seconds between alert sounds, read from the audio config; it keeps its default of zero when
	/// no config entry exists.
	/// </summary>
	private float _timeToWaitToTriggerAlertSfx;

	private float _timeBetweenOperations;
	/// <summary>
	/// Starts at zero, so the first updateGrindMissionConfig call scans the table unless the
	/// player's level is also zero.
	/// </summary>
	private int _lastLevel;

	public Dictionary<int, ProfileActiveGrindMissionData> InListRoomByMissionData{
		get => _inListMissionDataByRoom;
		set => _inListMissionDataByRoom = value;
	}

	public List<ProfileActiveGrindMissionData> InListAllMissions{
		get => _inListAllMissions;
	}

	public Dictionary<string, List<GrindMissionsDataEntriesData>> GrindDataByRoom {
		get => _grindDataByRoom;
		set => _grindDataByRoom = value;
	}

	public HospitalMainViewController HospitalController {
		get => _hospitalController;
		set => _hospitalController = value;
	}
	public List<DailyGrindRoom> GrindRooms {
		get => _grindRooms;
		set => _grindRooms = value;
	}

	public Dictionary<string, int> RoomByMission {
		get => _roomNumberByMission;
		set => _roomNumberByMission = value;
	}
	/// <summary>
	/// Rebuilds the three lookup tables from the saved list, adding missing keys and overwriting
	/// values that differ. It needs _inListAllMissions set by starGrindMissionData first. When two
	/// saved missions share an id or a room, the later one in the list wins.
	/// </summary>
	public void onTryRestoreData() {
		foreach(var profileActiveGrindMissionData in _inListAllMissions) {
			//Restore roomNumberByMission
			if(!_roomNumberByMission.ContainsKey(profileActiveGrindMissionData.id)) {
				_roomNumberByMission.Add(profileActiveGrindMissionData.id, profileActiveGrindMissionData.roomNumber);
			} else if(_roomNumberByMission[profileActiveGrindMissionData.id] != profileActiveGrindMissionData.roomNumber) {
				_roomNumberByMission[profileActiveGrindMissionData.id] = profileActiveGrindMissionData.roomNumber;
			}
			//Restore inListMissionDataByRoom
			if(!_inListMissionDataByRoom.ContainsKey(profileActiveGrindMissionData.roomNumber)) {
				_inListMissionDataByRoom.Add(profileActiveGrindMissionData.roomNumber, profileActiveGrindMissionData);
			}
			else if(_inListMissionDataByRoom[profileActiveGrindMissionData.roomNumber] != profileActiveGrindMissionData){
				_inListMissionDataByRoom[profileActiveGrindMissionData.roomNumber] = profileActiveGrindMissionData;
			}
			//Restore GrindMissionByMaxtTime
			if(!_grindMissionByMaxTime.ContainsKey(profileActiveGrindMissionData.id)) {
				_grindMissionByMaxTime.Add(profileActiveGrindMissionData.id, profileActiveGrindMissionData.grindMaxTimeWaiting);
			}
			else if(_grindMissionByMaxTime[profileActiveGrindMissionData.id] != profileActiveGrindMissionData.grindMaxTimeWaiting) {
				_grindMissionByMaxTime[profileActiveGrindMissionData.id] = profileActiveGrindMissionData.grindMaxTimeWaiting;
			}
		}
	}

	/// <summary>
	/// Loads the config and the saved missions, drops saved missions whose entry no longer exists,
	/// and rebuilds the busy staff set. The GrindDataByRoom.Add calls throw if the keys already
	/// exist, so a second call on the same manager would fail.
	/// </summary>
	public void starGrindMissionData() {
		_grindMissionsDataMap = Singleton<DataManager>.Instance.GrindMissionDataMap;

		// A null list in the profile is replaced with an empty one and saved at once, so the loops
		// below can rely on a list.
		if(Singleton<ProfileManager>.Instance.LocalProfileData.ListGrindMissions == null) {
			GameLog.LogError("[GrindMissionManager] ListGrindMissions in profile was set to null. To prevent further issues, re-initialize the list.");
			Singleton<ProfileManager>.Instance.LocalProfileData.ListGrindMissions = new List<ProfileActiveGrindMissionData>();
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}

		_inListAllMissions = Singleton<ProfileManager>.Instance.LocalProfileData.ListGrindMissions;


		List<GrindMissionsDataEntriesData> grindMissionDataICU = new List<GrindMissionsDataEntriesData>();
		List<GrindMissionsDataEntriesData> grindMissionDataCR = new List<GrindMissionsDataEntriesData>();
		List<GrindMissionsDataEntriesData> grindMissionDataER = new List<GrindMissionsDataEntriesData>();
		//Cataloga las misiones de acuerdo al roomID requerido 
		for(int x = 0; x < Singleton<DataManager>.Instance.GrindMissionData.Count; x++) {
			switch(Singleton<DataManager>.Instance.GrindMissionData[x].Roomidrequire) {
				case nameof(DepartmentType.ICU):
					grindMissionDataICU.Add(Singleton<DataManager>.Instance.GrindMissionData[x]);
					break;
				case nameof(DepartmentType.CLEAN_ROOM):
					grindMissionDataCR.Add(Singleton<DataManager>.Instance.GrindMissionData[x]);
					break;
				case nameof(DepartmentType.EMERGENCY_ROOM):
					grindMissionDataER.Add(Singleton<DataManager>.Instance.GrindMissionData[x]);
					break;
				default:
					GameLog.LogError("[AN] Unconfigurated mission, missing RoomID in mission: " + Singleton<DataManager>.Instance.GrindMissionData[x].Entryid + ", Room requirement: " + Singleton<DataManager>.Instance.GrindMissionData[x].Roomidrequire);
					break;
			}
		}

		//Agrega la lista de misiones a un diccionario con las misiones ordenadas por roomid requerido
		GrindDataByRoom.Add(nameof(DepartmentType.ICU), grindMissionDataICU);
		GrindDataByRoom.Add(nameof(DepartmentType.CLEAN_ROOM), grindMissionDataCR);
		GrindDataByRoom.Add(nameof(DepartmentType.EMERGENCY_ROOM), grindMissionDataER);

		_currentOperationMissions = 0;
		//Elimina las misiones que ya no estan en os dats.
		//Además cuenta la cantidad de misiones
		bool forceSave = false;
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet. Index
		// entries are cleared only if onTryRestoreData already filled RoomByMission.
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			string entryId = _inListAllMissions[i].id;
			if(_grindMissionsDataMap.ContainsKey(entryId)) {
				_currentOperationMissions++;
			} else {
				_inListAllMissions.RemoveAt(i);
				if(RoomByMission.ContainsKey(entryId)) {
					InListRoomByMissionData.Remove(RoomByMission[entryId]);
					RoomByMission.Remove(entryId);
				}
				forceSave = true;
			}
		}

		// One save covers all removals from the loop above.
		if(forceSave) {
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}

		// Only completed missions waiting for their prize mark their staff as busy; a negative id
		// marks an empty slot. For example, staffIds {4, -1, 7} adds 4 and 7.
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			ProfileActiveGrindMissionData activeMissionData = _inListAllMissions[i];
			if(activeMissionData.missionState == MissionStates.CompletedWaitPrize) {
				for(int j = 0; j < activeMissionData.staffIds.Length; j++) {
					if(activeMissionData.staffIds[j] >= 0) {
						_usedStaff.Add(activeMissionData.staffIds[j], true);
					}
				}
			}
		}

		foreach(KeyValuePair<string, GrindMissionsDataEntriesData> missionData in _grindMissionsDataMap) {
			_dailyGrindMissionsData.Add(missionData.Value);
		}

		//sfx update for alerts
		if(Singleton<DataManager>.Instance.SfxForHospital.TryGetValue(AudioEventsType.DepartmentAlertTriggered, out AudioConfigurationEntriesData alertSfxConfig)) {
			_timeToWaitToTriggerAlertSfx = alertSfxConfig.Secondstowaitbetweenplays;
		}

	}

	/// <summary>
	/// Empties the room list so that rooms can register again when the hospital view is rebuilt.
	/// </summary>
	public void onHospitalInitialization() {
		Singleton<GrindMissionManager>.Instance.GrindRooms.Clear();
	}

	/// <summary>
	/// Adds the room and returns the saved mission for its number, or null if there is none.
	/// RoomNumber is parsed with int.Parse, which throws on text that is not a number.
	/// </summary>
	public ProfileActiveGrindMissionData onRegisterGrindRoom(DailyGrindRoom grindRoom) {
		GrindRooms.Add(grindRoom);
		int roomNum = int.Parse(grindRoom.RoomNumber);

		if(_inListMissionDataByRoom.ContainsKey(roomNum)) {
			ProfileActiveGrindMissionData activeMissionData = _inListMissionDataByRoom[roomNum];

			return activeMissionData;
		}

		return null;
	}

	/// <summary>
	/// Runs only when the level has changed. It walks the table in order and keeps the last row
	/// whose department has at least one finished room, stopping at the first row whose department
	/// has none. For example, with rows ICU, EMERGENCY_ROOM, CLEAN_ROOM and only ICU and ER owned,
	/// the ER row is kept. Enum.Parse throws on department names that starGrindMissionData only
	/// logged.
	/// </summary>
	private void updateGrindMissionConfig() {
		int level = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
		if(_lastLevel != level) {
			_lastLevel = level;
			List<GrindMissionsDataEntriesData> grindMissionDataTable = Singleton<DataManager>.Instance.GrindMissionData;
			for(int i = 0; i < grindMissionDataTable.Count; i++) {
				DepartmentType departmentType = (DepartmentType)Enum.Parse(typeof(DepartmentType), grindMissionDataTable[i].Roomidrequire);
				if(Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmountNotInConstruction(departmentType) > 0) {
					_grindMissionConfig = grindMissionDataTable[i];
				} else {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Appends to the caller's list, without clearing it, every config row whose department has no
	/// finished room yet and whose Objectiveid is not used by an active operation mission in
	/// MissionManager.
	/// </summary>
	private void getGreenlightOperationMissions(List<GrindMissionsDataEntriesData> greenlightMissions) {
		//por misiones activas
		Dictionary<string, bool> usedMissions = new Dictionary<string, bool>();
		int i;
		for(i = 0; i < Singleton<MissionManager>.Instance.InListMissions.Count; i++) {
			MissionStatus missionStatus = Singleton<MissionManager>.Instance.MissionStatus[Singleton<MissionManager>.Instance.InListMissions[i].id];
			if(MissionManager.isOperationMission(missionStatus.missionData.OBJECTIVEFAMILY)) {
				usedMissions[missionStatus.missionData.Objectiveid] = true;
			}
		}
		int playerLevel = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
		for(i = 0; i < _dailyGrindMissionsData.Count; i++) {
			GrindMissionsDataEntriesData entry = _dailyGrindMissionsData[i];

			//verificar que no se han desbloqueado habitaciones
			DepartmentType departmentType = (DepartmentType)Enum.Parse(typeof(DepartmentType), entry.Roomidrequire);
			if(Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmountNotInConstruction(departmentType) > 0) {
				continue;
			}

			string missionId = entry.Objectiveid;
			if(!usedMissions.ContainsKey(missionId)) {
				greenlightMissions.Add(_dailyGrindMissionsData[i]);
			}
		}
	}

	/// <summary>
	/// Returns default(DateTime) when the id has no entry, because TryGetValue leaves the out value
	/// at its default.
	/// </summary>
	public DateTime GetMaxTimeByMissionGrind(string entryID) {
		DateTime dateTime;
		_grindMissionByMaxTime.TryGetValue(entryID, out dateTime);
		return dateTime;
	}

	public void DeleteMaxTimeByMissionGrind(string entryID) {
		_grindMissionByMaxTime.Remove(entryID);
	}

	/// <summary>
	/// Picks a random config row for the department and builds a saved mission for the given room.
	/// The department's list must be non-empty, and its name must be one of the three keys set in
	/// starGrindMissionData. It updates the id and room indexes, refreshes the HUD count, reports
	/// the start to analytics and returns true.
	/// </summary>
	private bool addOneOperationMissionToList(DepartmentType departmentType, int secMaxTime, DailyGrindRoom grindRoom, int roomNumber) {
		List<GrindMissionsDataEntriesData> missions = GrindDataByRoom[departmentType.ToString()];
		GrindMissionsDataEntriesData data = missions[UnityEngine.Random.Range(0, missions.Count)];
		ProfileActiveGrindMissionData activeMissionData = new ProfileActiveGrindMissionData();
		activeMissionData.id = data.Entryid; //ya está validado que las misiones de este tipo non NO SEQUENTIAL_MULTIPLE_OBJECTIVES
		activeMissionData.objectiveProgress = 0;
		// Records the current surgery count for this objective as a baseline, so that only
		// surgeries done after creation count toward completion.
		activeMissionData.initialAmount = MissionManager.getDataValue(ObjectiveFamily.SurgeriesSucceed, data.Objectiveid);
		activeMissionData.missionState = MissionStates.InList;
		activeMissionData.roomNumber = roomNumber;
		activeMissionData.departmentType = departmentType;

		activeMissionData.startTime = Singleton<TimeManager>.Instance.CurrentTime;
		// For example, a CycleTime of 3600 puts the cycle end one hour after startTime, and the
		// waiting deadline is MaxTimeWaitMissionStatus seconds from now.
		activeMissionData.endCycletime = activeMissionData.startTime.AddSeconds(grindRoom.CycleTime); 
		activeMissionData.grindMaxTimeWaiting = Singleton<TimeManager>.Instance.CurrentTime.AddSeconds(grindRoom.MaxTimeWaitMissionStatus);

		// Picks a variant index for the title and for each operation slot and stores it, so the
		// same choice survives reloads; Random.Range on ints excludes the upper bound.
		activeMissionData.textToUseNumber = UnityEngine.Random.Range(0, data.Missiontitle.Length);
		activeMissionData.operation1Number = UnityEngine.Random.Range(0, data.Operationid1st.Length);
		activeMissionData.operation2Number = UnityEngine.Random.Range(0, data.Operationid2nd.Length);
		activeMissionData.operation3Number = UnityEngine.Random.Range(0, data.Operationid3rd.Length);

		// The id-keyed tables are overwritten, so with one entry in two rooms they point at the
		// newest mission.
		if(!_grindMissionByMaxTime.ContainsKey(data.Entryid)) {
			_grindMissionByMaxTime.Add(data.Entryid, activeMissionData.grindMaxTimeWaiting);
		} else {
			_grindMissionByMaxTime[data.Entryid] = activeMissionData.grindMaxTimeWaiting;
		}
		if(!RoomByMission.ContainsKey(data.Entryid)) {
			RoomByMission.Add(data.Entryid, roomNumber);
		} else if(RoomByMission[data.Entryid] != roomNumber) {
			RoomByMission[data.Entryid] = roomNumber;
		}
		_inListAllMissions.Add(activeMissionData);
		// After these steps the room's entry always points at the new mission, replacing any
		// earlier one.
		if(!InListRoomByMissionData.ContainsKey(activeMissionData.roomNumber)) {
			InListRoomByMissionData.Add(activeMissionData.roomNumber, activeMissionData);
		}

		if(InListRoomByMissionData.ContainsKey(roomNumber)) {
			InListRoomByMissionData[roomNumber] = activeMissionData;
		} else { 
			InListRoomByMissionData.Add(roomNumber, activeMissionData);
		}
		_currentOperationMissions++;
		if(_hospitalController != null)
			_hospitalController.HudLogic.updateListMissionCount();

		Singleton<AnalyticsManager>.Instance.GameMissionStarted(data.Entryid, "NONE", AnalyticsManager.MissionTypeIdentifier.DailyGrind, ObjectiveFamily.SurgeriesSucceed, data.Objectiveid);

		return true;
	}

	/// <summary>
	/// Walks missions backwards, skipping those already waiting for their prize. MissionManager
	/// updates the baseline and progress in place and may ask for a save. Newly completed missions
	/// are marked and their staff handled. One save at the end covers them all, and the result
	/// tells whether any mission completed on this call.
	/// </summary>
	public bool checkMissionsCompletion() {
		bool forceSave = false;
		bool completed = false;
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			ProfileActiveGrindMissionData activeMissionData = _inListAllMissions[i];
			// The config lookup comes before the state check, so every saved id must still be in
			// the config; starGrindMissionData prunes the ones that are not.
			GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[activeMissionData.id];
			if(activeMissionData.missionState == MissionStates.CompletedWaitPrize) {
				continue;
			}
			// The refs point at fields of the stored mission object, so the updated baseline and
			// progress are saved with the profile.
			if(checkCompletion(missionConfig, ref activeMissionData.initialAmount, ref activeMissionData.objectiveProgress, ref forceSave)) {
				completed = true;
				completeListMission(activeMissionData);
			}
		}

		if(_hospitalController) {
			_hospitalController.HudLogic.updateReadyToClaimIcons();
		}

		if(completed || forceSave) //La misión en si misma esta completada
		{
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}

		return completed;
	}

	/// <summary>
	/// Marks the mission as waiting for its prize. Each staff id that is not negative and not yet
	/// busy is added to _usedStaff, taken out of its department and reported to the energy
	/// regenerator. Without a hospital controller, only _usedStaff changes.
	/// </summary>
	private void completeListMission(ProfileActiveGrindMissionData activeMissionData) {
		activeMissionData.missionState = MissionStates.CompletedWaitPrize;
		//Liberar
		for(int j = 0; j < activeMissionData.staffIds.Length; j++) {
			if(activeMissionData.staffIds[j] >= 0) {
				if(!_usedStaff.ContainsKey(activeMissionData.staffIds[j])) {
					_usedStaff.Add(activeMissionData.staffIds[j], true);
					ProfileStaffData staff = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(activeMissionData.staffIds[j]);
					ProfileDepartmentData departmentData = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(activeMissionData.staffIds[j]);

					if(departmentData != null && _hospitalController != null) {
						_hospitalController.RemoveStaffFromDepartment(departmentData.WingId, departmentData.RoomNumber, activeMissionData.staffIds[j]);
					}
					if(_hospitalController != null) {
						_hospitalController.StaffEnergyRegenerator.onStaffAssignedToTask(staff);
					}
				}
				else {
					GameLog.Log("[AN] Tryng to add a staff that is already in the list");
				}
			}
		}
	}

	public void NewMission(DepartmentType departmentType, int secMaxTime, DailyGrindRoom grindRoom, int roomNumber) {
		checkNewMissionsActivation(departmentType, secMaxTime, grindRoom, roomNumber);
	}

	/// <summary>
	/// Clears the mission's room and deadline entries and then removes it from the list. If no room
	/// is known (-1), every entry with the id is removed. Otherwise only the entry in that room is
	/// removed, and other entries with the same id reseed the id tables. For example, with id A in
	/// rooms 2 and 5 and room 2 given, room 2's mission goes and RoomByMission[A] becomes 5.
	/// </summary>
	public void RemoveMissionFromList(GrindMissionsDataEntriesData mission) {
		string missionId = mission.Entryid;
		int roomNumber = -1;
		if(RoomByMission.ContainsKey(missionId)) {
			roomNumber = RoomByMission[missionId];
			InListRoomByMissionData.Remove(roomNumber);
			RoomByMission.Remove(missionId);
		}
		DeleteMaxTimeByMissionGrind(missionId);
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			if(_inListAllMissions[i].id == missionId && (roomNumber < 0 || _inListAllMissions[i].roomNumber == roomNumber)) {
				_inListAllMissions.Remove(_inListAllMissions[i]);
			} else if(_inListAllMissions[i].id == missionId) {
				RoomByMission[missionId] = _inListAllMissions[i].roomNumber;
				_grindMissionByMaxTime[missionId] = _inListAllMissions[i].grindMaxTimeWaiting;
			}
		}
		Singleton<ProfileManager>.Instance.SaveProfile(true);
	}

	/// <summary>
	/// The creation sound and the save happen only when a mission was actually added.
	/// </summary>
	public void checkNewMissionsActivation(DepartmentType departmentType, int secMaxTime, DailyGrindRoom grindRoom, int roomNumber) {
		bool forceSave = checkNewOperationMissionsActivation(departmentType, secMaxTime, grindRoom, roomNumber);
		if(forceSave) {
			checkForMissionCreationSfx();
			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}
	}

	private bool checkNewOperationMissionsActivation(DepartmentType departmentType, int secMaxTime, DailyGrindRoom grindRoom, int roomNumber) {
		updateGrindMissionConfig();
		bool forceSave = false;
		if(addOneOperationMissionToList(departmentType, secMaxTime, grindRoom,  roomNumber)) {
			forceSave = true;
		}
		return forceSave;
	}
	
	/// <summary>
	/// Random.Range excludes Count, so every index is valid for a non-empty list.
	/// </summary>
	private GrindMissionsDataEntriesData GetRandomMission(List<GrindMissionsDataEntriesData> grindMissions) {
		int r = UnityEngine.Random.Range(0, grindMissions.Count);

		return grindMissions[r];
	}

	/// <summary>
	/// Grind missions always track successful surgeries, counted locally and upward toward a target
	/// of 1.
	/// </summary>
	private bool checkCompletion(GrindMissionsDataEntriesData missionConfig, ref int initialAmount, ref int objectiveProgress, ref bool forceSave) {
		return Singleton<MissionManager>.Instance.checkCompletition(missionConfig.Entryid, ObjectiveFamily.SurgeriesSucceed, missionConfig.Objectiveid, ObjectiveAmountType.Local, ObjectiveAmountDirection.Up, 1, ref initialAmount, ref objectiveProgress, ref forceSave);
	}

	/// <summary>
	/// Reward types and amounts are paired by index. Only soft currency gets the staff skill bonus.
	/// For example, 100 with a factor of 0.25 becomes 100 + 25 = 125.
	/// </summary>
	private void giveReward(GrindMissionsDataEntriesData missionConfig, float rewardAmountBonusFactor) {
		for(int i = 0; i < missionConfig.Missionrewardtype.Length; i++) {
			MissionRewardType rewardType = Constants.ParseEnum<MissionRewardType>(missionConfig.Missionrewardtype[i]);
			int amount = MissionManager.ParseRewardAmount(rewardType, missionConfig.Missionrewardamount[i].ToString());
			string rewardId = MissionManager.ParseRewardId(rewardType, missionConfig.Missionrewardamount[i].ToString());
			if(rewardType == MissionRewardType.SoftCurrency) {
				amount += Constants.RoundToClosestInt(amount * rewardAmountBonusFactor);
			}
			Singleton<MissionManager>.Instance.giveReward(ref amount, rewardType, rewardId, missionConfig.Entryid, null, Constants.REASON_REWARD_MISSION);
		}
	}

	/// <summary>
	/// Ends the mission first (releasing staff and removing it from the list), then reports the
	/// claim, pays the rewards and saves.
	/// </summary>
	public void giveListMissionReward(ProfileActiveGrindMissionData missionData) {
		GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[missionData.id];
		onMissionEnd(missionData, missionConfig);
		Singleton<AnalyticsManager>.Instance.GameMissionClaim(missionConfig.Entryid, "NONE", GroupType.Daily, missionConfig.Missionrewardtype, missionConfig.Missionrewardamount, AnalyticsManager.MissionTypeIdentifier.DailyGrind, true, ObjectiveFamily.SurgeriesSucceed, missionConfig.Objectiveid);
		giveReward(missionConfig, missionData.totalStaffSkillBonusFactor);
		Singleton<ProfileManager>.Instance.SaveProfile(true);
	}

	/// <summary>
	/// Restarts the room's cycle before ending the mission. If the room never registered, the
	/// position is -1 and indexing GrindRooms throws. Dismissal reports a claim without reward, and
	/// RemoveMissionFromList saves.
	/// </summary>
	public void onMissionDismissed(ProfileActiveGrindMissionData missionData) {
		GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[missionData.id];
		int listPosition = GetGrindRoomListPosition(missionData.roomNumber.ToString());
		GrindRooms[listPosition].ChangeRoomStatus(DailyGrindRoom.GrindRoomState.StartCycle);
		onMissionEnd(missionData, missionConfig);
		Singleton<AnalyticsManager>.Instance.GameMissionClaim(missionConfig.Entryid, "NONE", GroupType.Daily, missionConfig.Missionrewardtype, missionConfig.Missionrewardamount, AnalyticsManager.MissionTypeIdentifier.DailyGrind, false, ObjectiveFamily.SurgeriesSucceed, missionConfig.Objectiveid);
	}

	/// <summary>
	/// Compares room numbers as strings and returns the first match, or -1 after logging.
	/// </summary>
	public int GetGrindRoomListPosition(string roomNumber) {
		int listPosition = -1;

		for(int i = 0; i< _grindRooms.Count; i++) {
			if(_grindRooms[i].RoomNumber == roomNumber) {
				listPosition = i;
				break;
			}
		}

		if(listPosition == -1) {
			GameLog.LogError("[AN] This should not happen, means any room subcribe him self to the manager.");
		}

		return listPosition;
	}

	/// <summary>
	/// Releases each assigned staff member. This uses _hospitalController without a null check, so
	/// it must be set whenever the mission has staff.
	/// </summary>
	private void onMissionEnd(ProfileActiveGrindMissionData missionData, GrindMissionsDataEntriesData missionConfig) {
		for(int j = 0; j < missionData.staffIds.Length; j++) {
			int staffId = missionData.staffIds[j];
			if(staffId >= 0) {
				_usedStaff.Remove(staffId);
				ProfileStaffData staff = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
				_hospitalController.StaffEnergyRegenerator.onStaffUnassignedFromTask(staff);
			}
		}
		// Setting the room first makes RemoveMissionFromList remove this room's mission rather
		// than every mission with the same id.
		RoomByMission[missionConfig.Entryid] = missionData.roomNumber;
		RemoveMissionFromList(missionConfig);
		if(_hospitalController) {
			_hospitalController.HudLogic.updateListMissionCount();
		}
	}

	public CallToActionType getCallToActionType(GrindMissionsDataEntriesData missionData) {
		return MissionManager.getCallToActionType(ObjectiveFamily.SurgeriesSucceed, missionData.Objectiveid);
	}

	/// <summary>
	/// Returns the amount of the first Reputation reward, or 0 when the mission gives none.
	/// </summary>
	public int GetMissionReputation(GrindMissionsDataEntriesData data) {
		for(int i = 0; i < data.Missionrewardtype.Length; i++) {
			string rewardType = data.Missionrewardtype[i];
			MissionRewardType type = Constants.ParseEnum<MissionRewardType>(rewardType);
			if(type == MissionRewardType.Reputation) {
				return MissionManager.ParseRewardAmount(type, data.Missionrewardamount[i].ToString());
			}
		}
		return 0;
	}

	/// <summary>
	/// The target is fixed at 1, so progress 0 gives 0 and 1 gives 1; a mission waiting for its
	/// prize always reports 1.
	/// </summary>
	public float getProgress(ProfileActiveGrindMissionData missionData) {
		GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[missionData.id];
		int progress = missionData.objectiveProgress;
		int target = 1;
		if(missionData.missionState == MissionStates.CompletedWaitPrize) {
			return 1f;
		}
		return (float)progress / (float)target;
	}
	
	public int missionsReadyToClaim() {
		int ready = 0;

		// Counts the missions waiting for their prize; the backward order has no effect on the
		// count.
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			ProfileActiveGrindMissionData activeMissionData = _inListAllMissions[i];
			if(activeMissionData.missionState == MissionStates.CompletedWaitPrize) {
				ready++;
			}
		}
		return ready;
	}

	/// <summary>
	/// For Operate, builds the operation view model from the mission's chosen variants and loads
	/// the operation scene. Every other type is handed to MissionManager.
	/// </summary>
	public void TriggerCallToActionMethod(CallToActionType type, ProfileActiveGrindMissionData missionData, bool fromNarrative, string Objectiveid) {
		if(type == CallToActionType.Operate) {
			GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[missionData.id];

			// The operation type comes from the Objectiveid argument, not from the config row.
			OperationTypes operationType = (OperationTypes)Enum.Parse(typeof(OperationTypes), Objectiveid);
			OperationMainViewModel viewModel = new OperationMainViewModel();
			viewModel.operationType = operationType;
			viewModel.difficulty = missionConfig.Difficulty;
			viewModel.reputation = GetMissionReputation(missionConfig);
			int requiredAmount = 1;
			// The third slot counts only when the second is not "None". For example, a second slot
			// of "None" gives one operation even if a third is configured.
			if(missionConfig.Operationid2nd[missionData.operation2Number] != "None") {
				requiredAmount = 2;
				if(missionConfig.Operationid3rd[missionData.operation3Number] != "None") {
					requiredAmount = 3;
				}
			}

			string[] operations = new string[requiredAmount];
			operations[0] = missionConfig.Operationid1st[missionData.operation1Number];
			if(1 < requiredAmount) {
				operations[1] = missionConfig.Operationid2nd[missionData.operation2Number];
				if(2 < requiredAmount) {
					operations[2] = missionConfig.Operationid3rd[missionData.operation3Number];
				}
			}

			viewModel.operationEntryId = missionData.id;
			viewModel.requiredOperationsID = operations;
			viewModel.requiredOperationsDescriptions = missionConfig.Briefdescription;
			viewModel.missionTypeIdentifier = AnalyticsManager.MissionTypeIdentifier.DailyGrind;
			viewModel.needsStaffEnergy = needsStaffEnergy(missionConfig);
			// One array instance is shared by all four reward fields.
			string[] noneValues = new[]{ "None" };
			viewModel.unlockedRewardsImgPath = noneValues;
			viewModel.unlockedRewardsImgBundles = noneValues;
			viewModel.unlockedRewardsDescLocKey = noneValues;
			viewModel.unlockedContentType = noneValues;

			Singleton<SceneTransitionManager>.Instance.menuBeforeOperation = fromNarrative ? MenuBeforeOperationEnum.Narrative : MenuBeforeOperationEnum.None;

			StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, viewModel));
		} else {
			Singleton<MissionManager>.Instance.TriggerCallToActionMethod(type, fromNarrative, Objectiveid);
		}

	}

	/// <summary>
	/// Drains Staffenergyrequired[j] from the staff member in slot j, pairing slots with the energy
	/// array by index. It always saves, and returns whether any staff member was drained.
	/// </summary>
	public bool useEnergyForMission(ProfileActiveGrindMissionData missionData) {
		bool used = false;
		GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[missionData.id];
		for(int j = 0; j < missionData.staffIds.Length; j++) {
			int staffId = missionData.staffIds[j];
			if(staffId >= 0) {
				ProfileStaffData staff = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
				staff.updateEnergy(-1 * missionConfig.Staffenergyrequired[j]); //El valor se pone negativo en el data
				used = true;
			}
		}
		Singleton<ProfileManager>.Instance.SaveProfile(true);
		return used;
	}

	public bool isStaffAssignedToGrindMission(int id) {
		return _usedStaff.ContainsKey(id);
	}



	/// <summary>
	/// Returns null and 0 unless the staff member is in _usedStaff, which holds only staff of
	/// missions waiting for their prize. The break leaves only the inner loop, so the last mission
	/// in the list that holds the id supplies the config and text variant.
	/// </summary>
	public GrindMissionsDataEntriesData getGrindMissionDataOfStaff(int id, out int numberToUse) {
		numberToUse = 0;
		if(!isStaffAssignedToGrindMission(id)) {
			return null;
		}

		GrindMissionsDataEntriesData missionDataToReturn = null;
		for(int i = 0; i < _inListAllMissions.Count; i++) {
			ProfileActiveGrindMissionData activeMissionData = _inListAllMissions[i];
			GrindMissionsDataEntriesData gmData = _grindMissionsDataMap[activeMissionData.id];
			for(int j = 0; j < activeMissionData.staffIds.Length; j++) {
				if(activeMissionData.staffIds[j] == id) {
					 missionDataToReturn = gmData;
					numberToUse = activeMissionData.textToUseNumber;

					break;
				}
			}
		}
		return missionDataToReturn;
	}

	private bool needsStaffEnergy(GrindMissionsDataEntriesData missionData) {
		return MissionManager.needsStaffEnergy(missionData.Staff, missionData.Staffenergyrequired);
	}

	/// <summary>
	/// Each frame, rooms in StartCycle begin a new cycle, then the alert timer advances.
	/// </summary>
	private void Update() {
		foreach(DailyGrindRoom grindRoom in _grindRooms) {
			if(grindRoom.State == DailyGrindRoom.GrindRoomState.StartCycle) {
				grindRoom.StartNewCycle();
			}
		}
		checkForDailyGrindAlertSoundCycle();
	}

	/// <summary>
	/// The timer resets while there are no missions, while a narrative, operation or video scene is
	/// on screen, or in the event world. Otherwise it builds up and plays the alert once it passes
	/// the wait, then resets. For example, a 30-second wait plays the alert about every 30 seconds.
	/// </summary>
	private void checkForDailyGrindAlertSoundCycle() {
		if(_inListAllMissions == null || _inListAllMissions.Count == 0) {
			_timeSinceLastAlertSfxTrigger = 0;
			return;
		}
		SceneIndexEnum lastScene =  Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen();
		if(lastScene == SceneIndexEnum.MissionNarrativeScene || lastScene ==  SceneIndexEnum.OperationScene || lastScene ==  SceneIndexEnum.VideoScene || Singleton<MissionEvent.MissionEventManager>.Instance.IsInEventWorld) {
			_timeSinceLastAlertSfxTrigger = 0;
			return;
		}
		_timeSinceLastAlertSfxTrigger += Time.deltaTime;
		if(_timeSinceLastAlertSfxTrigger > _timeToWaitToTriggerAlertSfx) {
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.DepartmentAlertTriggered);
			_timeSinceLastAlertSfxTrigger = 0;
		}
	}

	/// <summary>
	/// Called just after a mission is added, so a count of one means the first mission has just
	/// appeared.
	/// </summary>
	private void checkForMissionCreationSfx() {
		if(_inListAllMissions == null || _inListAllMissions.Count == 0) {
			return;		
		}

		if(_inListAllMissions.Count == 1) {
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.DepartmentAlertTriggered);
		}
	}

	/// <summary>
	/// Marks every list mission whose config id matches as complete; nothing is saved here.
	/// </summary>
	public void forceCompleteListMission(string missionId) {
		for(int i = _inListAllMissions.Count - 1; i >= 0; i--) {
			ProfileActiveGrindMissionData activeMissionData = _inListAllMissions[i];
			GrindMissionsDataEntriesData missionConfig = _grindMissionsDataMap[activeMissionData.id];
			if(missionConfig.Entryid == missionId) {
				completeListMission(activeMissionData);
			}
		}
	}
}
