/*
 * Builds and restores the extra hospital floors that sit under a shared floor grid. Initialize
 * caches the profile's department list and finds a camera, then rebuilds floors saved as completed
 * and any expansion still under construction. AddExpansionFloor checks the configured limits,
 * creates the floor, optionally writes its department entries to the profile and fires
 * OnNewHospitalFloorAdded. Both paths go through InstanceConstructionFloor, which also widens the
 * camera limits for every floor it adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelriNex.Unity.Helpers.PlayerData;
using UnityEngine;

/// <summary>
/// Per-floor expansion counters kept in the profile; completedExtraFloors is how many finished
/// extra floors are rebuilt at load.
/// </summary>
public class ProfileExpansionFloorData
{
	public int ownedExtraFloors;
	public int completedExtraFloors;
}

public class HospitalFloorManager : Singleton<HospitalFloorManager>
{
	[SerializeField]
	private InputCamera _hospitalCamera;

	[SerializeField]
	private HospitalFloor _floorPrefab;

	[SerializeField]
	private GameObject _floorGrid;

	[SerializeField]
	private DepartmentGridLogic _gridLogic;

	/// <summary>
	/// Every new floor is inserted at this same sibling index under _floorGrid instead of being
	/// appended.
	/// </summary>
	[SerializeField]
	private int _constructionSiblingIndex = 1;

	/// <summary>
	/// It starts as an empty lambda so AddExpansionFloor can invoke it when nothing has subscribed.
	/// </summary>
	public Action OnNewHospitalFloorAdded = () => {};

	private List<ProfileDepartmentData> _profileDepartmentList;

	/// <summary>
	/// All work runs at once before the coroutine ends. This must run before AddExpansionFloor,
	/// whose in-progress check iterates _profileDepartmentList.
	/// </summary>
	public IEnumerator Initialize()
	{
		if(null == _hospitalCamera)
		{
			_hospitalCamera = FindObjectOfType<InputCamera>();
		}

		_profileDepartmentList = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;

		HandleRunningExpansionFloors();
		yield break;
	}
	
	private void HandleRunningExpansionFloors()
	{
		// Only the entry keyed by floor 0 is read.
		int floor = 0;
		ProfileExpansionFloorData offlineFloors = Singleton<ProfileManager>.Instance.LocalProfileData.HospitalExtraFloors.TryGetValueWithDefaultReturn(floor);
		if(offlineFloors != null && offlineFloors.completedExtraFloors > 0)
		{
			for(int i = 0; i < offlineFloors.completedExtraFloors; i++)
			{
				HospitalFloor hospitalFloor = InstanceConstructionFloor(false, false);

				int roomNum = 0;
				foreach(DepartmentContainerLogic department in hospitalFloor.Departments)
				{
					// Room numbers restart at 0 for each rebuilt floor.
					department.Init(_gridLogic, roomNum++, DepartmentType.COVERED);
				}
			}
		}

		foreach(ProfileDepartmentData department in _profileDepartmentList)
		{
			// A saved EXPANSION_FLOOR entry means construction is still pending, so that floor is
			// re-created as well.
			if(department.Type == DepartmentType.EXPANSION_FLOOR)
			{
				//This floor is currently running
				//Note: There will only be 1 DepartmentType.EXPANSION_FLOOR at one time
				InstanceConstructionFloor(false, false);
			}
		}
	}

	public bool AddExpansionFloor(bool saveToProfile = true, bool onRuntime = true)
	{
		int floor = 0;

		GeneralDataData maxFloorFData;
		// If the max-floors entry is missing, both the limit check and the in-progress check are
		// skipped.
		if(Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MaxExpansionFloors, out maxFloorFData))
		{
			if(Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EXPANSION_FLOOR, floor) >= maxFloorFData.Intvalue)
			{
				GameLog.LogError(string.Format("Reached maximum amount of expansion floors allowed, cancelling this task..."));
				return false;
			}

			foreach(ProfileDepartmentData department in _profileDepartmentList)
			{
				if(department.Type == DepartmentType.EXPANSION_FLOOR)
				{
					//This floor is currently running
					//Note: There will only be 1 DepartmentType.EXPANSION_FLOOR at one time
					GameLog.LogError(string.Format("Trying to build another expansion floor where there is already one in progress, cancelling floor addition..."));
					return false;
				}
			}	
		}

		DepartmentDataEntriesData departmentData;
		if(!Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(DepartmentType.EXPANSION_FLOOR, out departmentData))
		{
			GameLog.LogError(string.Format("Department data for type {0} couldn't be found", DepartmentType.EXPANSION_FLOOR));
			return false;
		}

		//First, instance the expansion floor
		HospitalFloor hospitalFloor = InstanceConstructionFloor(true, true);

		//Finally, place construction on the floor
		DepartmentType type = DepartmentType.EXPANSION_FLOOR;
		int roomNum = DepartmentGridLogic.GetRoomNumberFromGrid(0);
		
		if(saveToProfile)
		{
			// Only the first slot gets EXPANSION_FLOOR and the rest become EMPTY. For Slotsneeded
			// 3 and roomNum r, r holds the expansion and r+1 and r+2 are empty.
			for(int i = 0; i < departmentData.Slotsneeded; i++)
			{
				Singleton<ProfileManager>.Instance.CreateNewDepartmentEntry(floor, roomNum + i, type, PlayerDataUpdateReasons.BonusFeatures);
				type = DepartmentType.EMPTY;
			}

			//Mark the expansion as initialized
			Singleton<ProfileManager>.Instance.GetDepartmentData(floor, roomNum).ConstructionStartTime = -1;

			Singleton<ProfileManager>.Instance.LocalProfileData.CreateNewHospitalExpansionFloor(floor);

			Singleton<ProfileManager>.Instance.SaveProfile(true);
		}

		OnNewHospitalFloorAdded();

		// Department 0 hosts the construction and the others start empty; each Init runs as a
		// coroutine.
		if(onRuntime)
		{
			//Empty departments
			for(int i = 1; i < hospitalFloor.Departments.Count; i++)
			{
				StartCoroutine(hospitalFloor.Departments[i].Init(_gridLogic, i, DepartmentType.EMPTY));
			}

			//Expansion floor departments
			StartCoroutine(hospitalFloor.Departments[0].Init(_gridLogic, 0, DepartmentType.EXPANSION_FLOOR));
		}
		return true;
	}

	private HospitalFloor InstanceConstructionFloor(bool addDepartments, bool extendHospital)
	{
		GameObject go = Instantiate(_floorPrefab.gameObject);
		HospitalFloor hospitalFloor = go.GetComponent<HospitalFloor>();
		// Passing false keeps the prefab's local transform relative to the grid.
		go.transform.SetParent(_floorGrid.transform, false);
		go.transform.SetSiblingIndex(_constructionSiblingIndex);
		hospitalFloor.Init();

		_gridLogic.AddHospitalFloor(hospitalFloor, addDepartments, extendHospital);
		if(null != _hospitalCamera)
		{
			// Each added floor raises both top limits by 3.5 and lowers minZDistance by 3, so two
			// floors give +7 and -6.
			_hospitalCamera.CameraLimitsConfiguration.movementLimitTop += 3.5f;
			_hospitalCamera.CameraMinZLimitsConfiguration.movementLimitTop += 3.5f;
			_hospitalCamera.minZDistance -= 3;
		}
		return hospitalFloor;
	}
}
