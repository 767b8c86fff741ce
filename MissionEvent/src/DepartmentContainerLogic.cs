/*
 * Loads and swaps the room prefab shown in one slot of the department grid, and passes the grid's,
 * scene's and UI's requests on to that room's DepartmentObjectLogic. Init runs the swap coroutine
 * once, and only after it finishes does it subscribe to floor additions and raise AssetReady. Each
 * swap loads an asset through the one shared loader, builds the new room hidden, optionally
 * attaches a construction object chosen from profile timing, and destroys the old room only once
 * the new one is set up. Most public methods simply forward to _currentDepartment, so they need a
 * completed swap before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SelriNex.Unity.Helpers.PlayerData;

/// <summary>
/// Sits on one grid slot; the grid and the scene controller reach the slot's department only
/// through this component.
/// </summary>
[Serializable]
public class DepartmentContainerLogic : MonoBehaviour {

	DepartmentGridLogic _gridLogic;

	HospitalFloor _hospitalFloor;

	DepartmentObjectLogic _currentDepartment;

	/// <summary>
	/// Stays -1 until Init; it feeds the floor, position and room-number lookups on the grid.
	/// </summary>
	int _gridIndex = -1;

	/// <summary>
	/// Init sets this to 0; it is the wing key for every profile read and write here.
	/// </summary>
	int _wingIdx = -1;

	/// <summary>
	/// Captured during each swap and later read for the start times behind the remaining-time math.
	/// </summary>
	ProfileDepartmentData _roomProfileData;

	/// <summary>
	/// The previous object is kept alive while its replacement is built, so the slot is never left
	/// empty mid-swap.
	/// </summary>
	GameObject _currentRoomObject,
				_previousRoomObject;

	bool _assetReady;

	/// <summary>
	/// A single loader serves the room asset and then the construction asset, so its LoadedObject
	/// is overwritten by the second load.
	/// </summary>
	[SerializeField] AssetLoaderAsyncOperation _loader;

	public DepartmentGridLogic GridLogic { get { return _gridLogic; } }
	public HospitalFloor HospitalFloorContainer { get { return _hospitalFloor; } set { _hospitalFloor = value; } }
	public DepartmentObjectLogic CurrentDepartment { get { return _currentDepartment; } }
	public int GridIndex { get { return _gridIndex; } }
	public int WingIdx { get { return _wingIdx; } }

	public bool AssetReady { get { return _assetReady; } }

	/// <summary>
	/// Grid index and wing must be set before the routine runs, because asset selection and profile
	/// lookups read them.
	/// </summary>
	public IEnumerator Init(DepartmentGridLogic gridLogic, int gridIndex, DepartmentType type) {
		_gridLogic = gridLogic;
		_gridIndex = gridIndex;
		_wingIdx = 0;

		yield return StartCoroutine(SelectionChangeRoomRoutine(type, false));
		// Subscribing only after the first load stops floor events from shifting the index while
		// that load is running.
		Singleton<HospitalFloorManager>.Instance.OnNewHospitalFloorAdded += OnNewHospitalFloorAdded;
		_assetReady = true;
	}

	void OnNewHospitalFloorAdded() {
		// Each added floor moves this slot's index forward by one full row, for example by 5 if
		// DepartmentsByRow is 5.
		_gridIndex += DepartmentGridLogic.DepartmentsByRow;
	}

	#region EVENT LISTENERS
	public void OnRoomDoubleClick(Transform buttonTransform) {
		_gridLogic.ZoomToTargetRoom(buttonTransform.position);
	}
	#endregion

	#region BUTTONS INTERACTIONS
	// BUBBLE BUTTONS
	public void ToggleSelectionMode(bool activate) {
		_currentDepartment.ToggleSelectionForConstructionLogic(activate);
	}

	public void SetCurrentRoomAsSelected() {
		// When construction is unavailable, the scene's construction state is cancelled instead of
		// the room being selected.
		if(_gridLogic.SceneController.IsConstructionAvailable()) {
			// if there was another empty room selected before, deselect it
			if(_gridLogic.LastPlacementSelectedForConstruction != null) {
				// Only one empty slot at a time shows the confirmation sprite; the grid's last
				// selection is cleared first.
				_gridLogic.LastPlacementSelectedForConstruction.ToggleConstructionSelectConfirmation(false);
			}

			// ask the department object to toggle the sprite that shows it has been selected
			_currentDepartment.ToggleConstructionSelectConfirmation(true);

			// save the object as last Placement Selected For Construction
			_gridLogic.LastPlacementSelectedForConstruction = _currentDepartment;

			SetRoomAsSelected();
		}
		else {
			_gridLogic.SceneController.CancelConstructionState(true);
		}
	}

	public void SelectAndBuildRoom() {
		// Passing false as fromHospitalSceneInit makes the new room open its attention action once
		// it has been built.
		_gridLogic.SceneController.GodVoiceControlerLogic.checkForceChange(ForceCloseCondition.StartConstruct);

		_gridLogic.SetRoomAsConfirmedForBuilding(_gridIndex);
		StartCoroutine(SelectionChangeRoomRoutine(_gridLogic.SceneController.SelectionTargetRoom, true, false)); // Create construction
	}
	#endregion

	#region DepartmentDropper (Settings Menu)
	public void ChangeRoomToEmpty() {
		// EMPTY is treated as a new room, but the routine skips loading a construction object for
		// EMPTY.
		StartCoroutine(SelectionChangeRoomRoutine(DepartmentType.EMPTY, true));
	}
	public void ChangeRoomToCovered() {
		StartCoroutine(SelectionChangeRoomRoutine(DepartmentType.COVERED, false));
	}
	#endregion

	/// <summary>
	/// The steps run in a fixed order: load, build hidden, decide construction state, init the
	/// department, destroy the old object, lock extra slots, activate. Every failure ends with
	/// yield break, so the final reset of the last selection runs only after a full swap.
	/// </summary>
	IEnumerator SelectionChangeRoomRoutine(DepartmentType targetRoomType, bool isNewRoom = false, bool fromHospitalSceneInit = true) {
		DepartmentDataEntriesData roomData;

		// Get Room Data by its type
		if(Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(targetRoomType, out roomData)) {
			// The asset may be a location-specific variation rather than the default name; see
			// GetAssetName.
			string assetName = GetAssetName(roomData);
			_loader.Init(assetName, roomData.Assetbundlename, true);

			while(!_loader.IsDone) {
				// Polls once per frame until the loader reports completion.
				yield return null;
			}

			// Check if asset actually loaded something
			if(_loader.LoadedObject == null) {
				GameLog.LogError("The target asset is null! Index: " + _gridIndex + ", roomData.assetName: " + assetName);
				yield break;
			}

			if(_currentRoomObject != null) {
				_previousRoomObject = _currentRoomObject;
			}

			// Instantiate 
			yield return new WaitForEndOfFrame();

			// Create new go
			GameObject roomObject = Instantiate(_loader.LoadedObject, transform.position, Quaternion.identity) as GameObject;
			roomObject.transform.SetParent(transform);
			roomObject.transform.localScale = Vector3.one;
			_currentRoomObject = roomObject;
			// Kept inactive so nothing shows or runs before the department has been initialized.
			_currentRoomObject.SetActive(false);

			// Initialize Department Zone
			_currentDepartment = _currentRoomObject.GetComponentInChildren<DepartmentObjectLogic>(true);
			if(_currentDepartment != null) {
				// The room is a construction
				GameObject constructionObject = null;

				bool isOnConstruction = false;

				// Take state from profile
				_roomProfileData = Singleton<ProfileManager>.Instance.GetDepartmentData(_wingIdx, DepartmentGridLogic.GetRoomNumberFromGrid(_gridIndex));
				// A start time of 0 or below counts as no construction in progress.
				if(_roomProfileData != null && _roomProfileData.ConstructionStartTime > 0) {
					// The owned count already includes this room, hence the minus one.
					int currentNumOfDepartment = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(targetRoomType, 0) - 1;	// cause current department included
					// Clamped to the last delay entry; for example, owning 4 of a type gives index
					// 3, and with only two delays the index becomes 1.
					int buildTimeIndex = currentNumOfDepartment >= roomData.Buildingdelay.Length ? roomData.Buildingdelay.Length - 1 : currentNumOfDepartment;
					float buildTime = roomData.Buildingdelay[buildTimeIndex];

                    // Start times are stored as Windows file-time ticks and read back as UTC.
                    DateTime constructionStartDateTime = DateTime.FromFileTimeUtc(_roomProfileData.ConstructionStartTime);
					// Construction is still running while start plus build time has not passed; at
					// exactly equal times it still counts as running.
					if(constructionStartDateTime.AddSeconds(buildTime) >= Singleton<TimeManager>.Instance.CurrentTime) {
						GameLog.Log("Room " + _gridIndex + " -> Construction Finish time: " + DateTime.FromFileTimeUtc(_roomProfileData.ConstructionStartTime).AddSeconds(buildTime) + ", now time: " + Singleton<TimeManager>.Instance.CurrentTime);
						isOnConstruction = true;
					}
				}

				// A construction object is needed both for freshly placed rooms and for rooms
				// restored mid-build.
				if(isNewRoom || isOnConstruction) {
					// The room needs/has a construction logic
					if(targetRoomType != DepartmentType.EMPTY && targetRoomType != DepartmentType.EXPANSION_FLOOR) {
						// Instantiate construction object
						_loader.Init(roomData.Onconstructionassetname, "None", true);

						while(!_loader.IsDone) {
							yield return null;
						}

						if(_loader.LoadedObject == null) {
							GameLog.LogError("The target asset is null! Index: " + _gridIndex + ", roomData.constructionAssetName: " + roomData.Onconstructionassetname);
							yield break;
						}

						constructionObject = Instantiate(_loader.LoadedObject, roomObject.transform.position, Quaternion.identity) as GameObject;

						ConstructionRoom colorLogic = constructionObject.GetComponent<ConstructionRoom>();
						if(null != colorLogic) {
							// The construction visual is fully set up before the department
							// receives it.
							yield return StartCoroutine(colorLogic.Init(roomData.DEPARTMENTLOGICTYPE, "None"));
						}
					}
					else if(targetRoomType == DepartmentType.EXPANSION_FLOOR) // The room is an expansion floor slot and we are still constructing it
					{
						// An expansion floor uses its own room object as the construction object
						// instead of loading a separate one.
						constructionObject = _currentRoomObject;
					}
				}

				_currentDepartment.Init(this, isNewRoom, isOnConstruction, constructionObject);

				// Destroy old room object
				if(_previousRoomObject != null) {
					if(_currentDepartment.DepartmentType == DepartmentType.COVERED && _currentDepartment.DepartmentType != DepartmentType.EXPANSION_FLOOR) {
						FacadeReflectionLogic facadeReflectionLogic = _previousRoomObject.GetComponent<FacadeReflectionLogic>();
						DepartmentObjectLogic departmentLogic = _previousRoomObject.GetComponent<DepartmentObjectLogic>();

						if(facadeReflectionLogic != null) {
							// The old facade's reflection is removed before the object is
							// destroyed.
							facadeReflectionLogic.RemoveReflectionLogic();
						} else {

							// Only show error when is not EMPTY or EXPANSION_FLOOR

							bool shouldShowError = true;
							// Rooms of type EMPTY or EXPANSION_FLOOR being replaced are not
							// expected to carry the reflection component.
							if(departmentLogic != null && (departmentLogic.DepartmentType == DepartmentType.EXPANSION_FLOOR || departmentLogic.DepartmentType == DepartmentType.EMPTY)) {
								shouldShowError = false;
							}

							if(shouldShowError) {
								GameLog.LogError("Facade room doesn't have a FacadeReflectionLogic component!! Index: " 
									+ _gridIndex);
							}
						}
					}

					Destroy(_previousRoomObject);
				}

				// Lock unavailable room grids
				if(roomData.Slotsneeded > 1) {
					// A room that needs 3 slots at index 10 cleans indices 11 and 12, so those
					// cells cannot hold another room.
					for(int i = 1; i < roomData.Slotsneeded; i++) {
						_gridLogic.CleanTargetRoom(_gridIndex + i);
					}
				}

				_currentRoomObject.SetActive(true);

				// Population starts only after the object is active.
				_currentDepartment.InitializePopulation();

				if(!fromHospitalSceneInit) {
                    _currentDepartment.OnAttentionButtonClick();
				}
			} else {
				GameLog.Log("Missing Room in grid index #" + _gridIndex);
				yield break;
			}
		} else {
			GameLog.LogError("There's not roomData in DepartmentList data of type: " + targetRoomType);
			yield break;
		}

		// Reached only after a completed swap; every early exit above leaves the last selection as
		// it was.
		_gridLogic.SceneController.ResetLastSelectedForConstructionRoom();
	}

	public void StopRoomConstruction() {
		_currentDepartment.StopRoomConstruction();
	}

	public bool CancelRoomConstruction() {
		// The grid slots and profile entries are restored only when the department reports that
		// cancelling succeeded.
		bool constructionCancelled = _currentDepartment.CancelRoomConstruction();

		// Reset grids
		DepartmentDataEntriesData roomData;

		if(constructionCancelled &&
				Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(GetCurrentRoomType(), out roomData)) {
			if(roomData.DEPARTMENTTYPE == DepartmentType.EXPANSION_FLOOR) {
				// clean if expansion floor
				int currentRoomIndex = DepartmentGridLogic.GetRoomNumberFromGrid(_gridIndex);
				DepartmentType typeToCreate = DepartmentType.EXPANSION_FLOOR;

				// Init new ones
				for(int i = 0; i < roomData.Slotsneeded; i++) {
					// Rewrites the profile for every slot the room covered, and the first slot
					// goes back to EXPANSION_FLOOR.
					Singleton<ProfileManager>.Instance.CreateNewDepartmentEntry(_wingIdx, currentRoomIndex + i, typeToCreate, PlayerDataUpdateReasons.BonusFeatures);
					// After the first pass, every further slot becomes EMPTY; with 3 slots
					// starting at room N this gives N as expansion and N+1 and N+2 as empty.
					typeToCreate = DepartmentType.EMPTY;
				}

				ProfileDepartmentData roomProfileData = Singleton<ProfileManager>.Instance.GetDepartmentData(_wingIdx, currentRoomIndex);
				// Writing -1 makes the swap routine treat this slot as not under construction.
				roomProfileData.ConstructionStartTime = -1;

				// Rebuilds this slot as an expansion floor, and the true flag keeps the attention
				// action from firing.
				StartCoroutine(SelectionChangeRoomRoutine(DepartmentType.EXPANSION_FLOOR, fromHospitalSceneInit: true));
			} else {
				// clean grids
				for(int i = 0; i < roomData.Slotsneeded; i++) {
					// Ordinary rooms only reset their grid cells, starting at this slot's own
					// index.
					_gridLogic.ResetTargetRoom(_gridIndex + i);
				}
			}
		}

		return constructionCancelled;
	}

	public DepartmentType GetCurrentRoomType() {
		return _currentDepartment.DepartmentType;
	}

	public DepartmentState GetCurrentRoomState() {
		return _currentDepartment.State;
	}

	public StaffCategory GetCurrentRoomRequiredStaff() {
		return _currentDepartment.GetRequiredStaff();
	}

	public int GetCurrentRoomLevel() {
		return _currentDepartment.CurrentLevel;
	}

	public void GetCostsToRushCurrentProcess(out int price, out CurrencyTypes currencyType) {
		_currentDepartment.GetCostsToRushCurrentProcess(out price, out currencyType);
	}

	public float GetCurrentProcessTotalTime() {
		return _currentDepartment.GetCurrentProcessTotalTime();
	}

	public TimeSpan GetCurrentProcessRemainingTime() {
		TimeSpan remainingTime = TimeSpan.Zero;

		// Any other state gives TimeSpan.Zero. Once the end time has passed, the subtraction comes
		// out negative and is returned as it is.
		if(_currentDepartment.State == DepartmentState.OnConstruction || _currentDepartment.State == DepartmentState.Upgrading) {
			long startTime;
			if(_currentDepartment.State == DepartmentState.OnConstruction) {
				// Uses the profile data captured during the last swap, not a fresh profile lookup.
				startTime = _roomProfileData.ConstructionStartTime;
			} else {
				startTime = _roomProfileData.UpgradeStartTime;
			}

			// For example, an upgrade started at 12:00 with a 600-second total, checked at 12:04,
			// leaves 6 minutes.
			remainingTime = DateTime.FromFileTimeUtc(startTime).AddSeconds(GetCurrentProcessTotalTime()) - Singleton<TimeManager>.Instance.CurrentTime;
		}

		return remainingTime;
	}

	public void SetRoomAsSelected() {
		_currentDepartment.SetRoomAsSelected();
	}

	public void DeselectRoom() {
		_currentDepartment.DeselectRoom();
	}

	public bool IsDepartmentSelected() {
		return _gridLogic.IsDepartmentSelected(_gridIndex);
	}

	public void ToggleEditMode(bool enable) {
		if(_currentDepartment != null) {
			_currentDepartment.ToggleEditMode(enable);
		} else {
			GameLog.LogError("[DepartmentContainerLogic] Trying to toggle edit mode when _currentDepartment of " 
				+ this.name + " is null.");
		}
	}

	public bool CanAddCharacterToRoom() {
		return _currentDepartment.CanAddCharacterToRoom();
	}

	public bool AddCharacterToRoom(int staffId) {
		return _currentDepartment.externalAddCharacterToRoom(staffId);
	}

	public bool IsStaffAssignedToDepartment(int staffId) {
		return _currentDepartment.IsStaffAssignedToDepartment(staffId);
	}

	public List<int> GetStaffAssignedToSelectedRoom() {
		return _currentDepartment.GetStaffAssignedToSelectedRoom();
	}

	public void RemoveStaffToDepartment(int staffId) {
		_currentDepartment.externalRemoveCharacterFromRoom(staffId);
	}

	public float GetDepartmentEfficiency() {
		return _currentDepartment.CurrentStaffEfficiency;
	}

	public void startPassiveMission(ProfileProcessingPassiveMissionData passiveMission) {
		_currentDepartment.startPassiveMission(passiveMission);
	}

	public void endPassiveMission(ProfileProcessingPassiveMissionData passiveMission) {
		_currentDepartment.endPassiveMission(passiveMission);
	}

	public void UpdateStaffEfficiency() {
		_currentDepartment.UpdateStaffEfficiency();
	}

	/// <summary>
	/// Calculates CurrentStaffStatsBonusFactor of the department staff
	/// </summary>
	public void refreshCurrentStaffStatsBonusFactor() {
		_currentDepartment.refreshCurrentStaffStatsBonusFactor();
	}

	public void onStaffTrain() {
		_currentDepartment.onStaffTrain();
	}

	#region UPGRADE
	public void UpgradeRoom() {
		// Both the scene's upgrade slot limit and the department's own check must pass; otherwise
		// only a warning is logged.
		if(_gridLogic.SceneController.IsUpgradingAvailable() && CanDepartmentBeUpgraded()) {
			// The product is keyed by department type and current level, so it must be read before
			// Upgrade changes the level.
			string productId = SlotManager.departmentLevelupId(_currentDepartment.DepartmentType, _currentDepartment.CurrentLevel);
			string reason = Constants.REASON_DEPARTMENT;

			string analyticEventName = _currentDepartment.getDepartmentAnalyticEventName();

			// The purchase goes through first, then the scene records which slot is upgrading, and
			// only then does the department start its upgrade.
			Singleton<SlotManager>.Instance.buyBundle(productId, PlayerDataUpdateReasons.ItemUpgrade, analyticEventName, reason);

			_gridLogic.SceneController.SetTargetRoomIndexUpgrading(_gridIndex);

			_currentDepartment.Upgrade();
		} else {
			GameLog.LogWarning("Upgrading limit reached for room #" + _gridIndex);
		}
	}

	bool CanDepartmentBeUpgraded() {
		return _currentDepartment.CanUpgrade();
	}

	public bool CancelUpgrading() {
		return _currentDepartment.CancelRoomUpgrading();
	}

	public void StopRoomUpgrading() {
		_currentDepartment.StopRoomUpgrading();
	}

	public void OnUpgradeFinished() {
		_gridLogic.SceneController.FinishUpgradingInRoomIndex(_gridIndex);
	}
	#endregion

	public AssetLoaderAsyncOperation GetNewAssetLoader() {
		// Each call attaches another loader component to this GameObject, separate from the shared
		// _loader.
		return gameObject.AddComponent<AssetLoaderAsyncOperation>();
	}

	public void DestroyCurrentRoomObject() {
		Destroy(_currentRoomObject);
	}

	#region PRIVATE METHODS
	string GetAssetName(DepartmentDataEntriesData roomData) {
		// Floor and position come from the grid index; the position is 1-based, so it is shifted
		// to 0-based here.
		int currentFloorIdx = DepartmentGridLogic.GetFloorFromGrid(_gridIndex);
		int currentWingPos = DepartmentGridLogic.GetPosInFloorFromGrid(_gridIndex) - 1;	// -1 for index-position conversion

		// Returns the first variation whose floor range and parity match, and otherwise falls back
		// to the default asset name.
		for(int variationIdx = 0; variationIdx < roomData.Assetvariations.Length; variationIdx++) {
			string variationName = roomData.Assetvariations[variationIdx];

			// Since data is ordered with <NONE> values at the end, we can break for that value
			if(variationName == "NONE") {
				break;
			}

			DepartmentAssetVariationsData variationData;

			// Check every department asset variation data
			if(Singleton<DataManager>.Instance.DepartmentAssetVariationsMap.TryGetValue(variationName, out variationData)) {
				// First we make sure we are in the correct floors
				if(currentFloorIdx > variationData.Maxminfloor[0] || currentFloorIdx < variationData.Maxminfloor[1]) {
					continue;
				}

				// Then we check if it has to match either Even or Odd pos
				switch(variationData.DEPARTMENTPLACETOUSE) {
					case DepartmentPlaceToUse.Even:
						// Parity uses the 0-based position, so the first slot in a row (position 1
						// → 0) counts as Even.
						if(currentWingPos % 2 == 1) {
							continue;
						}
						break;
					case DepartmentPlaceToUse.Odd:
						if(currentWingPos % 2 == 0) {
							continue;
						}
						break;
				}

				// Everything was correct return the name for it
				return variationData.Assetname;
			}
		}

		// Used when no variation matched, or when a NONE entry ends the list early.
		return roomData.Assetname;
	}
	#endregion
}
