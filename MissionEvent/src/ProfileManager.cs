/*
 * Keeps the player's saved profile in memory, loads and saves it, and builds lookup maps over it
 * that the rest of the game queries. On start, InitializeProfile loads the stored profile and then
 * fills the per-wing department maps and the staff-to-department map from it.
 * OnPostDataManagerReady must run after the configuration data is loaded, since it fills in movie
 * episodes and department lock states from that data. Later changes to departments, staff and
 * reputation go through this class, which updates both the profile and the maps so they stay in
 * step. SaveProfile writes the profile both to PlayerPrefs and to the slot manager's online store,
 * and LoadProfile picks the newer of the two.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Fabric.Crashlytics;

using SelriNex.Unity.Helpers.PlayerData;

using SelriNex.Unity;

using Newtonsoft.Json;

public class ProfileManager : Singleton<ProfileManager> {
    /// <summary>
    /// Saved state (ProfileDepartmentData.SpecialState) of a patient generator: Working while it makes patients, Locked when full.
    /// </summary>
    public enum GenerationState { Locked, Working }


    /// <summary>
    /// amount is the reputation total after the change and diff is how much it moved; on profile
    /// load it is raised with diff 0.
    /// </summary>
    public delegate void onReputationChangedHandler(int amount, int diff);

    public event onReputationChangedHandler onReputationChanged;

    /// <summary>
    /// Set only at the end of InitializeProfile, after both loading and map building have finished.
    /// </summary>
    private bool _isInitialized;

    private LocalProfileData _localProfileData = new LocalProfileData();
    public LocalProfileData LocalProfileData {
        get { return _localProfileData; }
        set { _localProfileData = value; }
    }

    // First start
    private bool _firstStart = true;
    public bool FirstStart {
        get { return _firstStart; }
        set { _firstStart = value; }
    }

    // Departments by wing
    private List<Dictionary<int, ProfileDepartmentData>> _departmentsByWingMap = new List<Dictionary<int, ProfileDepartmentData>>();
    /// <summary>
    /// List index is the wing, and each dictionary maps room number to that room's department
    /// record.
    /// </summary>
    public List<Dictionary<int, ProfileDepartmentData>> DepartmentsByWingMap { get { return _departmentsByWingMap; } }

    // Map with the staff in use and the department where they are
    private Dictionary<int, ProfileDepartmentData> _staffUsedByDepartments = new Dictionary<int, ProfileDepartmentData>();
    /// <summary>
    /// Reverse index from staff id to the department that holds it, rebuilt from each department's
    /// StaffData on load.
    /// </summary>
    public Dictionary<int, ProfileDepartmentData> StaffUsedByDepartments { get { return _staffUsedByDepartments; } }

    private Dictionary<string, int> _randomWeightForGrindCycle = new Dictionary<string, int>();
    public Dictionary<string, int> RandomWeightForGrindCycle { get { return _randomWeightForGrindCycle; } }

    private Dictionary<string, int> _randomValueForGrindCycle = new Dictionary<string, int>();
    public Dictionary<string, int> RandomValueForGrindCycle { get { return _randomValueForGrindCycle; } }

    public bool IsInitialized {
        get { return _isInitialized; }
    }

    /// <summary>
    /// Sets the crash report user id, refreshes localization sources and then loads the profile;
    /// LoadProfile must come before UpdateProfile, which reads the loaded data.
    /// </summary>
    public void InitializeProfile()
    {
        Crashlytics.SetUserIdentifier(Spil.Instance.GetSpilUserId().ToString());

        I2.Loc.LocalizationManager.UpdateSources();
        // Indexes Sources[0], so at least one localization source must exist.
        I2.Loc.LocalizationManager.Sources[0].Delete_GoogleCache();

        // Load the profile and intialize all the data structures for consumption
        LoadProfile();
        UpdateProfile();
        _isInitialized = true;
    }

    public void OnPostDataManagerReady()
    {
        InitializeMovieEpisodesData();

        Singleton<SlotManager>.Instance.ConvertTrainingCardsToTrainingPoints();
		// Runs after the slot manager converts training cards, so that conversion happens before
		// staff energy is set up.
		_localProfileData.initializeAllStaffEnergy();

        //initialize all the locked departments with getting initial locked state from the room tupe data configfile
        InitializeDepartmentLockStateData();
    }

    /// <summary>
    /// Initializes the department lock state data.
    /// </summary>
    private void InitializeDepartmentLockStateData()
    {
        // Only department types missing from the saved lock state are added, so lock states
        // already in the profile keep their saved values.
        foreach (var item in Singleton<DataManager>.Instance.RoomsTypeDataMap.Values) {
            //if lock state has been initialized then move on to other item entry
            if (LocalProfileData.DepartmentLockState.ContainsKey(item.DEPARTMENTTYPE))
                continue;

            LocalProfileData.DepartmentLockState.Add(item.DEPARTMENTTYPE, item.Initiallylocked); // initialize depts lock state including empty dept
        }
    }

    /// <summary>
    /// With no saved profile it creates a fresh hospital and leaves exactly one empty wing map;
    /// otherwise it rebuilds the wing and staff maps from the saved wings.
    /// </summary>
    private void UpdateProfile()
    {
        // If No Data Initialize
        if (!_localProfileData.IsProfileSaved())
        {
            _localProfileData.UpdatePlayerID(0);
            // A new profile starts with player id 0 and hash "0" until they are assigned
            // elsewhere.
            _localProfileData.UpdatePlayerHash("0");

            _localProfileData.ReputationData.type = CurrencyTypes.Reputation.ToString();
            _localProfileData.ReputationData.user_id = Spil.Instance.GetSpilUserId();
            _localProfileData.ReputationData.created_at = Singleton<TimeManager>.Instance.CurrentTime.ToString();
            _localProfileData.ReputationData.updated_at = Singleton<TimeManager>.Instance.CurrentTime.ToString();

            _localProfileData.CreateNewHospital();
            _departmentsByWingMap.Clear();
            // Wing 0 gets an empty map so indexing by wing 0 works before any department is built.
            _departmentsByWingMap.Add(new Dictionary<int, ProfileDepartmentData>());
            _staffUsedByDepartments.Clear();
        }
            // If there's a Save file, Initialize accordingly
        else
        {
			// Raised before the maps are rebuilt, so listeners get the loaded total with a diff of
			// 0.
			if (this.onReputationChanged != null)
			    this.onReputationChanged(this.GetReputation(), 0);
			
			List<ProfileDepartmentData> deptsList = new List<ProfileDepartmentData>();
			// Each owned wing appends one entry, so the list has one dictionary per entry of
			// HospitalWingsOwned, in that order.
			foreach (ProfileHospitalData hospital in _localProfileData.HospitalWingsOwned) {
				int wing = hospital.WingId;
				_localProfileData.GetDepartmentsbyWing(wing, out deptsList);
				// Wings without departments get an empty map entry so list indices match wing ids.
				if (deptsList.Count > 0)
                {
					Dictionary<int, ProfileDepartmentData> deptsInWing = new Dictionary<int, ProfileDepartmentData>();
					foreach (ProfileDepartmentData deptData in deptsList)
                    {
						// A second department with the same room number in one wing is logged and
						// dropped; the first one is kept.
						if(!deptsInWing.ContainsKey(deptData.RoomNumber))
							deptsInWing.Add(deptData.RoomNumber, deptData);
						else
							GameLog.LogError("[ProfileManager] Updateprofile(): trying to add department with roomNumber " + deptData.RoomNumber + " which already exists in the department map");

						foreach (int staffId in deptData.StaffData)
                        {
							// A staff id listed in two departments stays mapped to the first one
							// found, and the second is logged.
							if(!_staffUsedByDepartments.ContainsKey(staffId))
								_staffUsedByDepartments.Add(staffId, deptData);
							else
								GameLog.LogError("[ProfileManager] Updateprofile(): trying to add staff with id " + staffId + " which already exists in the _staffUsedByDepartments map");
						}
					}
					_departmentsByWingMap.Add(deptsInWing);
				}
				else
					_departmentsByWingMap.Add(new Dictionary<int, ProfileDepartmentData>());
			}

			// Keeps at least one wing map even when the profile owns no wings.
			if (_departmentsByWingMap.Count == 0)
                _departmentsByWingMap.Add(new Dictionary<int, ProfileDepartmentData>());

            GameLog.Log("Updating Profile: id: " + Spil.Instance.GetSpilUserId());
        }
    }

    private void InitializeMovieEpisodesData()
    {
        // Check that movie episode are in synch with the config files, add missing ones
        // We just create entry if it does not exist
        foreach (MovieEpisodesDataEntriesData episodeConfigData in Singleton<DataManager>.Instance.MovieEpisodesDataMap.Values)
        {
            // Create a new empty movie episode entry
            ProfileEpisodeMoviesData profileEpisodeMovieData = new ProfileEpisodeMoviesData(episodeConfigData.Movieepisodeid, false);
            LocalProfileData.CreateMovieEpisode(profileEpisodeMovieData);

            LocalProfileData.updateMovieEpisodeDataToNewStructure(episodeConfigData);
        }
    }

    /// <summary>
    /// Does nothing until the profile has had its first load. Otherwise it stamps the save time,
    /// which LoadProfile later compares, and writes the same JSON to PlayerPrefs and to the online
    /// slot before flushing PlayerPrefs to disk.
    /// </summary>
    public void SaveProfile(bool shouldMergeWithCloud = true)
    {
        if (!_localProfileData.hasFirstLoad())
            return;

        _localProfileData.saveTimeStamp();
        
        LocalProfileData localProfile = Singleton<ProfileManager>.Instance.LocalProfileData;
        JsonSerializerSettings settings = new JsonSerializerSettings();
        // No type names go into the JSON, and LoadProfile reads it back with the same setting.
        settings.TypeNameHandling = TypeNameHandling.None;
       
		PlayerPrefs.SetString("localSave", JsonConvert.SerializeObject(localProfile, Formatting.None, settings));
        Singleton<SlotManager>.Instance.saveOnlineProfile(JsonConvert.SerializeObject(localProfile, Formatting.None, settings));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When both a local and an online save exist, the online one wins if its ticks are equal or
    /// newer or if it asks to override. For example, cloud 500 and local 400 picks cloud, and cloud
    /// 400 with local 500 picks local unless OverrideWithRemote says otherwise.
    /// </summary>
    public void LoadProfile()
    {
        // Runs first so that, when both stored strings are empty, the profile filled by Load() is
        // the one kept.
        _localProfileData.Load();

        string localProfileJson = PlayerPrefs.GetString("localSave", string.Empty);
        string onlineProfileJson = Singleton<SlotManager>.Instance.loadOnlineProfile();

        bool localEmpty = string.IsNullOrEmpty(localProfileJson);
        bool onlineEmpty = string.IsNullOrEmpty(onlineProfileJson);

        if (!localEmpty || !onlineEmpty)
        {
            if (localEmpty)
            {
                GameLog.Log("Local profile empty, use the online profile");
                _localProfileData = JsonConvert.DeserializeObject<LocalProfileData>(onlineProfileJson, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });

            }
            else if (onlineEmpty)
            {
                GameLog.Log("Online profile empty, use the local profile");
                _localProfileData = JsonConvert.DeserializeObject<LocalProfileData>(localProfileJson, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });

            }
            else {
                LocalProfileData localProfile = new LocalProfileData();
                LocalProfileData cloudProfile = new LocalProfileData();

                localProfile = JsonConvert.DeserializeObject<LocalProfileData>(localProfileJson, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });
                cloudProfile = JsonConvert.DeserializeObject<LocalProfileData>(onlineProfileJson, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });

                if ((cloudProfile.SaveTimeStampTicks >= localProfile.SaveTimeStampTicks) || 
                    cloudProfile.OverrideWithRemote())
                {
                    GameLog.Log("Online profile with better time stamp , use the online profile");
                    _localProfileData = cloudProfile;
                }
                else {
                    GameLog.Log("Local profile with better time stamp , use the local profile");
                    _localProfileData = localProfile;
                }
            }
        }
        else
        {
            GameLog.Log("Local and online profiles empty, just use the old local save");
        }

		// Runs on whichever profile was chosen, including the one from Load() when no JSON was
		// found.
		_localProfileData.initAfterLoad();
    }

    /// <summary>
    /// A coroutine that shows the loading loop and, only when destroyLocal is true, wipes the
    /// profile and both mission managers before reloading the hospital main scene. It ends right
    /// after starting the scene load on this object.
    /// </summary>
    public IEnumerator ResetProfile(bool destroyLocal = false)
    {
        //Destroy All Data and Objects
        Singleton<InitializationManager>.Instance.LoadingScreenLogic.ActivateLoadingLoop(true);
        if (destroyLocal)
        {
            _localProfileData.Reset();
            Singleton<MissionManager>.Instance.ResetMissions();
            Singleton<PassiveMissionManager>.Instance.ResetMissions();
        }

        // Load Main View
        HospitalMainViewModel viewModel = new HospitalMainViewModel();
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.HospitalMainView, viewModel));
        yield break;
    }

    public void CleanCurrencyActions()
    {
        // Removes every subscriber at once, not only the ones added through SetCurrencyActions.
        onReputationChanged = null;
    }

    public void SetCurrencyActions(onReputationChangedHandler reputationAction)
    {
        // Adding the same handler twice subscribes it twice, so it would run twice per change;
        // CleanCurrencyActions clears all of them.
        onReputationChanged += reputationAction;
    }

    /// <summary>
    /// Spends everything above leftover; with 380 reputation and leftover 30 it spends 350 and
    /// leaves 30. If leftover is at or above the current total, the cost is zero or negative and
    /// UpdateReputation makes no change.
    /// </summary>
    public void ResetReputation(int leftover = 0)
    {
        int currentReputation = GetReputation();
        int costApplied = currentReputation - leftover;

        UpdateReputation(costApplied
            , false
            , Constants.REASON_CANCEL);
    }

    public bool PlayerIsAtMaxLevel()
	{
        PlayerRankView.PlayerRankAndLevel maxLevelRank = Singleton<DataManager>.Instance.GetMaxPlayerRankAndLevel();
        // Compares only the level number, not the rank.
        return maxLevelRank.Level == LocalProfileData.PlayerRankAndLevel.Level;
    }

    /// <summary>
    /// Reputation is kept as two running counters, collected and spent, and only positive amounts
    /// are applied. Collecting adds to the collected counter after the max-level caps, and spending
    /// adds to the spent counter. Listeners get the new total and its change from before.
    /// </summary>
    public void UpdateReputation(int amount, bool collect, string location, string reason = "")
    {
        //Newbie rule: only update leveld if the amount is > 0
        if (amount > 0)
        {
            int prevRep = this.GetReputation();
            if (collect)
            {
                PlayerRankView.PlayerRankAndLevel maxLevelRank = Singleton<DataManager>.Instance.GetMaxPlayerRankAndLevel();
                PlayerLevelEntriesData playerData;

                // If the player is at the max level then he already has all the reputation points that drive him to the max level. Thus any freebies awarded turn into 0.
                if (PlayerIsAtMaxLevel())
                {
                    // Even when zeroed here, updated_at is refreshed and listeners are raised with
                    // a diff of 0.
                    amount = 0;
                }

                // If the player is currently the direct previous level of the max player level, then any excess Rep will be maxed out at the level requirements
                else if (LocalProfileData.PlayerRankAndLevel.Level + 1 == Singleton<DataManager>.Instance.GetMaxPlayerRankAndLevel().Level
                    && Singleton<DataManager>.Instance.PlayerLevelDataMap.TryGetValue(maxLevelRank.Level, out playerData))
                {
                    // Caps the gain at what is still needed for the last level; with a requirement
                    // of 1000 and 950 held, an award of 100 becomes 50.
                    int maxAllowed = Mathf.Max(0, playerData.Levelreputationrequirement - Singleton<ProfileManager>.Instance.GetReputation());
                    amount = Mathf.Clamp(amount, 0, maxAllowed);
                }

                _localProfileData.ReputationData.currency_collected += amount;
            }
            else
            {
                _localProfileData.ReputationData.currency_spent += amount;

                if (GetReputation() < 0)
                {
                    // Floors the balance at zero. With 100 collected and 80 spent, spending 50
                    // first gives 130 spent and a total of -30, then spent is set to 100, so the
                    // total becomes 0 and listeners get a diff of -20.
                    _localProfileData.ReputationData.currency_spent = _localProfileData.ReputationData.currency_collected;
                }
                
            }
            
            _localProfileData.ReputationData.updated_at = Singleton<TimeManager>.Instance.CurrentTime.ToString();
            int newTotal = GetReputation();
            GameLog.Log("Updated Reputation current total amount: " + newTotal.ToString());

            if (this.onReputationChanged != null)
                this.onReputationChanged(newTotal, newTotal - prevRep);
        }
    }

    public int GetReputation()
    {
        // Balance is collected minus spent; 500 collected and 120 spent gives 380.
        return _localProfileData.ReputationData.currency_collected - _localProfileData.ReputationData.currency_spent;
    }

    public int GetReputationCollected()
    {
        return _localProfileData.ReputationData.currency_collected;
    }

    /// <summary>
    /// Writes the department to the profile first, then into the wing map. A wing equal to the map
    /// count appends a new wing map, and a wing further past the end leaves the map unchanged.
    /// </summary>
    public void CreateNewDepartmentEntry(int wing, int roomNumber, DepartmentType type, string reason)
    {
        ProfileDepartmentData data = _localProfileData.CreateNewDepartmentEntry(wing, roomNumber, type, reason);
        
        Dictionary<int, ProfileDepartmentData> departmentsInWing;
        if (_departmentsByWingMap.Count > wing)
        {
            departmentsInWing = _departmentsByWingMap[wing];

            // This check runs after the profile call above, so on a duplicate room only the map is
            // left as it was.
            if (departmentsInWing.ContainsKey(roomNumber))
            {
                string errorString = string.Format("Unable to create new department. RoomNumber already created. Room: {0}; Type Old: {1}, New: {2}; PlayerLevel: {3}", roomNumber, departmentsInWing[roomNumber].Type, type, LocalProfileData.PlayerRankAndLevel.Level);
                GameLog.LogError(errorString);
                return;
            }

            departmentsInWing.Add(roomNumber, data);
            _departmentsByWingMap[wing] = departmentsInWing;
        }
        else if (_departmentsByWingMap.Count == wing)
        {
            departmentsInWing = new Dictionary<int, ProfileDepartmentData>();
            departmentsInWing.Add(roomNumber, data);
            _departmentsByWingMap.Add(departmentsInWing);
        }
    }

    public void RemoveDepartmentEntry(int wing, int roomNumber)
    {
        _localProfileData.RemoveDepartmentEntry(wing, roomNumber);
        // Indexing the list throws if wing is not a valid map index.
        _departmentsByWingMap[wing].Remove(roomNumber);
    }

    public ProfileDepartmentData GetDepartmentData(int wing, int roomNumber)
    {
        ProfileDepartmentData deptData = null;
        // Returns null when the room has no department; an invalid wing index throws instead.
        _departmentsByWingMap[wing].TryGetValue(roomNumber, out deptData);
        return deptData;
    }

    /// <summary>
    /// Sets the profile for F.t.u.e. that has buildings as well the initial staff predefined.
    /// </summary>
    public void SetProfileForFTUE()
    {
        int wingId = 0;

        // Just for FTUE, create some initial Departments (Specified in the FTUE configuration data)
        int roomNumber = 0;
        DepartmentType type = DepartmentType.NONE;
        string[] buildingsToCreate = Singleton<DataManager>.Instance.FTUEConfigurationData[0].Departmenttypename;
        for(int i = 0; i < buildingsToCreate.Length; i ++)
        {
            type = Constants.ParseEnum<DepartmentType>(buildingsToCreate[i]);
            // Names that parse to NONE are skipped, so no room from Deptroomtouse is used at that
            // index.
            if (type == DepartmentType.NONE)
                continue;

            roomNumber = Singleton<DataManager>.Instance.FTUEConfigurationData[0].Deptroomtouse[i];
            CreateNewDepartmentEntry(wingId, roomNumber, type, PlayerDataUpdateReasons.Gift);
            // FTUE departments are finished at once, with no construction time.
            _localProfileData.FinishConstructionInDepartment(wingId, roomNumber);
        }

        // Initialize the starting Staff (Specified in the FTUE configuration data).
        string[] staffIDs = Singleton<DataManager>.Instance.FTUEConfigurationData[0].Stafftoassign;
        for(int i = 0; i < staffIDs.Length; i++)
        {
            StaffDataEntriesData staffData;
            if(Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(staffIDs[i], out staffData))
            {
                int staffId = _localProfileData.AddNewStaff(staffData.Stafftypeid, staffData.Skill, staffData.Empathy, staffData.Dedication, PlayerDataUpdateReasons.InitialValue, Constants.SLOT_INITIALIZATION, true);
                // Staff i is placed in the room of department entry i. For example, with
                // department names [X, NONE] and staff [a, b], staff a goes to room
                // Deptroomtouse[0] and staff b is created but not assigned.
                DepartmentType deptType = Constants.ParseEnum<DepartmentType>(Singleton<DataManager>.Instance.FTUEConfigurationData[0].Departmenttypename[i]);
                if(deptType != DepartmentType.NONE)
                    AddStaffToDepartment(wingId, Singleton<DataManager>.Instance.FTUEConfigurationData[0].Deptroomtouse[i], staffId);
            }
        }

        // Called after the departments and staff are created.
        _localProfileData.UpdateInitializeFTUE(false);
    }

    public void AddStaffToDepartment(int wing, int roomNumber, int staffId)
    {
        _localProfileData.AddStaffToDepartment(wing, roomNumber, staffId); // To profile
        ProfileDepartmentData dept = null;
        if(_departmentsByWingMap[wing].TryGetValue(roomNumber, out dept))
        {
            // Dictionary.Add throws if staffId is already mapped, so staff must be removed with
            // RemoveStaffToDepartment before being assigned again. If the room is not in the wing
            // map, only the profile records the assignment.
            _staffUsedByDepartments.Add(staffId, dept);         
        }
    }

    public int RemoveStaffToDepartment(int wing, int roomNumber, int staffId)
    {
        // Returns whatever slot the profile reports, and the staff id is removed from the reverse
        // map whatever wing and room were passed.
        int resultSlot = _localProfileData.RemoveStaffToDepartment(wing, roomNumber, staffId); // To profile

        if (_staffUsedByDepartments.ContainsKey(staffId))
            _staffUsedByDepartments.Remove(staffId);

        return resultSlot;
    }

    public void UpdateDepartmentEfficiency(int wing, int roomNumber, int efficiency)
    {
        _localProfileData.UpdateDepartmentEfficiency(wing, roomNumber, efficiency);
    }

    public bool IsStaffAssignedToAnyDepartment(int staffId)
    {
        return _staffUsedByDepartments.ContainsKey(staffId);
    }

    public ProfileDepartmentData GetDepartmentStaffIsAssignedTo(int staffId)
    {
        ProfileDepartmentData dept;
        if (_staffUsedByDepartments.TryGetValue(staffId, out dept))
            return dept;
        else
            return null;
    }

    public int GetTotalDepartmentsOfType(DepartmentType deptType)
    {
        int counter = 0;
        int wings = _departmentsByWingMap.Count;
        for (int i = 0; i < wings; i++)
        {
            // Counts matching departments across every wing map.
            counter += _departmentsByWingMap[i].Count(dept => dept.Value.Type.Equals(deptType));
        }
        return counter;
    }

    public int GetHighestLevelForDepartmentsOfType(DepartmentType deptType)
    {
        int highestLevel = 0;
        int wings = _departmentsByWingMap.Count;

        for (int i = 0; i < wings; i++)
        {
            // Returns 0 when no department of the type exists.
            Dictionary<int, ProfileDepartmentData> deptsInWingOfType = _departmentsByWingMap[i].Where(dept => dept.Value.Type == deptType).ToDictionary(dept => dept.Key, dept => dept.Value);
            foreach (ProfileDepartmentData deptData in deptsInWingOfType.Values)
            {
                if (highestLevel < deptData.Level)
                    highestLevel = deptData.Level;
            }
        }
        
        return highestLevel;
    }

    public int GetTotalStaffOfCategory(StaffCategory staffCategory)
    {
        int staffCount = _localProfileData.StaffOwned.Count;
        int counter = 0;

        for (int i = 0; i < staffCount; i++ )
        {
            StaffDataEntriesData staff = null;
            string staffConfigurationId = _localProfileData.StaffOwned[i].StaffTypeID;

            // Staff whose type id has no configuration entry are not counted in any category.
            if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(staffConfigurationId, out staff))
            {
                if (staff.STAFFCATEGORY == staffCategory)
                    ++counter;
            }
        }

        return counter;
    }

    /// <summary>
    /// These calls pass straight through to LocalProfileData and keep no state here.
    /// </summary>
    public void AddRecruitmentPurchase()
    {
        _localProfileData.AddRecruitmentPurchase();
    }
    public void AddRushConstruction()
    {
        _localProfileData.AddRushConstruction();
    }
    public void AddRushUpgrade()
    {
        _localProfileData.AddRushUpgrade();
    }

    public void StepMainNarrativeThread()
    {
        _localProfileData.StepMainNarrativeThread();
    }

    public void JumpToMainNarrativeThread(int value)
    {
        _localProfileData.JumpToMainNarrativeThread(value);
    }

    public void jumpToSeasonEpisode(int value)
    {
        _localProfileData.jumpToSeasonEpisode(value);
    }

    #region Unity Functions
    /// <summary>
    /// Saves only when the app goes into the background, not when it resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {   
        if (pauseStatus)
        {
            SaveProfile();
        }
    }

    /// <summary>
    /// Saves with the same call used on pause, so both PlayerPrefs and the online slot are written.
    /// </summary>
    private void OnApplicationQuit()
    {
        SaveProfile();
    }
    #endregion
}
