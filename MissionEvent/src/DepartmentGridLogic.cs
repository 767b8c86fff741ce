/*
 * Manages the hospital's grid of department slots. It builds the grid from the floors' containers
 * at startup, converts between grid indices and floor-based room numbers, tracks which single slot
 * is selected, and routes selection, staffing, building, rushing and cancelling requests to the
 * container at a given index. The grid's size lives in the player profile as a total slot count
 * and a slots-per-row count, so the static coordinate helpers depend on those two values matching
 * the container list. Init must run first: it fills the container list, starts each container's
 * own Init coroutine and waits until every container reports its asset ready. Cancel and rush go
 * through popups whose accept callbacks come back into this class, where purchases, refunds and
 * profile entries are handled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SelriNex.Unity.Helpers.PlayerData;
using I2.Loc;

/// <summary>
/// The InputCamera and the floor list are set in the inspector. Init must have filled the container
/// list before any index-based call is made.
/// </summary>
public class DepartmentGridLogic : MonoBehaviour {
    /// <summary>
    /// Floors in the order their departments enter the grid. Init appends each floor's containers
    /// in list order, and AddHospitalFloor puts new floors at the front. Index 0 therefore holds
    /// the highest-numbered floor, given how GetFloorFromGrid counts down.
    /// </summary>
    [SerializeField]
    private List<HospitalFloor> _hospitalFloors = new List<HospitalFloor>();
    [SerializeField]
    private InputCamera _inputCamera;

    /// <summary>
    /// Flat list of every slot. A container's position here is its grid index, which every
    /// index-taking method uses directly.
    /// </summary>
    private List<DepartmentContainerLogic> _departmentContainerList = new List<DepartmentContainerLogic>();
    private HospitalMainViewController _sceneController;

    /// <summary>
    /// One model is reused for every cancel popup. Init sets its popup kind, button texts and title
    /// once. CancelCurrentDepartmentProcess then updates the secondary title, description and
    /// callbacks in place before each show.
    /// </summary>
    private SmallPopUpModel _cancelProcessPopUpModel = new SmallPopUpModel();

    /// <summary>
    /// Grid index of the selected slot, or -1 when nothing is selected. The guards below treat any
    /// negative value as no selection.
    /// </summary>
    private int _currentSelectedIndex = -1;

    /// <summary>
    /// Localization term keys picked in the inspector. The popup models receive them as keys, not
    /// as display text.
    /// </summary>
    [Header("Cancel Confirmation PopUp Settings")]
    [TermsPopup]
    [SerializeField]
    private string _cancelConfirmationGenericTitle = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelBuildConfirmationTitle = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelBuildConfirmationDescription = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelUpgradeConfirmationTitle = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelUpgradeConfirmationDescription = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelBuildConfirmationAcceptText = null;
    [TermsPopup]
    [SerializeField]
    private string _cancelBuildConfirmationDeclineText = null;

    /// <summary>
    /// Term keys for the rush popup. The decline text key is shared by the build and upgrade
    /// variants.
    /// </summary>
    [Header("Finish Confirmation PopUp Settings")]
    [TermsPopup]
    [SerializeField]
    private string _finishBuildConfirmationTitle = null;
    [TermsPopup]
    [SerializeField]
    private string _finishBuildConfirmationDesc = null;
    [TermsPopup]
    [SerializeField]
    private string _finishUpgradingConfirmationTitle = null;
    [TermsPopup]
    [SerializeField]
    private string _finishUpgradingConfirmationDesc = null;
    [TermsPopup]
    [SerializeField]
    private string _finishBuildConfirmationDeclineText = null;

    private DepartmentObjectLogic _lastPlacementSelectedForConstruction = null;

    #region Properties

    public InputCamera InputCamera {
        get {
            return _inputCamera;
        }
    }

    /// <summary>
    /// Returns the live list, so a caller that inserts or removes entries changes the grid indices
    /// this class relies on.
    /// </summary>
    public List<DepartmentContainerLogic> DepartmentContainerList {
        get {
            return _departmentContainerList;
        }
    }

    public HospitalMainViewController SceneController {
        get {
            return _sceneController;
        }
    }

    public SmallPopUpModel CancelProcessPopUpModel {
        get {
            return _cancelProcessPopUpModel;
        }
    }

    #endregion
    

    /// <summary>
    /// Stored in the local profile rather than on this component, so every instance and the static
    /// helpers see the same value.
    /// </summary>
    public static int DepartmentsSlots {
        get {
            return Singleton<ProfileManager>.Instance.LocalProfileData.HospitalDepartmentSlots;
        }
        set {
            Singleton<ProfileManager>.Instance.LocalProfileData.HospitalDepartmentSlots = value;
        }
    }

    /// <summary>
    /// Slots per floor row. Every grid/room-number conversion divides by this value or takes the
    /// remainder by it, so it must not be zero.
    /// </summary>
    public static int DepartmentsByRow {
        get {
            return Singleton<ProfileManager>.Instance.LocalProfileData.HospitalDepartmentByRow;
        }
        set {
            Singleton<ProfileManager>.Instance.LocalProfileData.HospitalDepartmentByRow = value;
        }
    }

    /// <summary>
    /// Integer division, so a slot count that is not a multiple of the row size drops the partial
    /// row. For example, 14 slots at 4 per row gives 3 floors.
    /// </summary>
    public static int HospitalFloorCount {
        get {
            return DepartmentsSlots / DepartmentsByRow;
        }
    }

    public DepartmentObjectLogic LastPlacementSelectedForConstruction {
        get { return _lastPlacementSelectedForConstruction; }
        set { _lastPlacementSelectedForConstruction = value; }
    }

    /// <summary>
    /// Coroutine that sets the popup defaults and waits for the profile. It then either restores
    /// types from the saved view model or rebuilds the layout from profile data, and yields until
    /// every container has loaded.
    /// </summary>
    public IEnumerator Init(HospitalMainViewController controller, HospitalMainViewModel hospitalModel) {
        _sceneController = controller;

        _cancelProcessPopUpModel.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
        _cancelProcessPopUpModel.buttonAcceptTextKey = _cancelBuildConfirmationAcceptText;
        _cancelProcessPopUpModel.buttonDeniedTextKey = _cancelBuildConfirmationDeclineText;
        _cancelProcessPopUpModel.titleTextKey = _cancelConfirmationGenericTitle;

        // Waits one frame at a time. DepartmentsSlots and the wing data below both read the
        // profile, so nothing past this point can run before the profile is initialized.
        while (!Singleton<ProfileManager>.Instance.IsInitialized) { yield return null; }

        //get All the department in the floors
        for (int hospitalFloorcount = 0; hospitalFloorcount < _hospitalFloors.Count; hospitalFloorcount++) {
            // Containers are appended floor by floor in _hospitalFloors order, and that order
            // fixes each container's grid index.
            _departmentContainerList.AddRange(_hospitalFloors[hospitalFloorcount].Departments);
            _hospitalFloors[hospitalFloorcount].Init();
        }

        //if the hospital model is not null, and the amount of departments are the same in the loaded save and in the game, we
        //load the model with the loaded save
        if (hospitalModel.departmentsTypeList != null && hospitalModel.departmentsTypeList.Count == DepartmentsSlots) {
            int i = 0;
            foreach (DepartmentContainerLogic department in _departmentContainerList) {
                var role = DepartmentType.COVERED;
                role = hospitalModel.departmentsTypeList[i];
                
                // StartCoroutine runs each container's Init at once up to its first yield, and the
                // rest runs over later frames. This is why the readiness loop at the end is
                // needed.
                StartCoroutine(department.Init(this, i, role));
                ++i;
            }
        } else {
            //create the hospital model with a save from scratch, we will try to get the data from the profile first
            int wingIdx = 0;
            if (Singleton<ProfileManager>.Instance.DepartmentsByWingMap.Count > wingIdx) {
                var wingData = Singleton<ProfileManager>.Instance.DepartmentsByWingMap[wingIdx];
                // One map per priority group, keyed by grid index. Dictionary.Add throws if two
                // saved departments in the same group map to the same grid index.
                Dictionary<int, ProfileDepartmentData> orderedCashLimiterMap = new Dictionary<int, ProfileDepartmentData>();
                Dictionary<int, ProfileDepartmentData> orderedCashGeneratorMap = new Dictionary<int, ProfileDepartmentData>();
                Dictionary<int, ProfileDepartmentData> orderedPatientGeneratorMap = new Dictionary<int, ProfileDepartmentData>();
                Dictionary<int, ProfileDepartmentData> orderedAreaDepartmentsMap = new Dictionary<int, ProfileDepartmentData>();
                Dictionary<int, ProfileDepartmentData> orderedNotDepartmentsMap = new Dictionary<int, ProfileDepartmentData>();
                Dictionary<int, ProfileDepartmentData> orderedExpansionFloorMap = new Dictionary<int, ProfileDepartmentData>();
                //we sort the departments following the logic of the grid
                //if a department of onebck has more than one slot, this department will
                //count only for its position in the profile
                //example: onbck in slot 1 and xray in slot 5, ambulance in slot 8, gameMsnager will see:
                // onbck in slot1, empty in slot 2 (part of onebck), xray in slot 5, empty in slot 6,7,8 (part of xray) and ambulance in 9
                DepartmentDataEntriesData data;
                // A department whose type has no entry in RoomsTypeDataMap, or whose logic type
                // matches no case, is left out and later filled as COVERED. Example with 3 floors
                // of 4: room 102 maps to grid (3-1)*4+2-1 = 9.
                foreach (ProfileDepartmentData savedDepartment in wingData.Values) {
                    if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(savedDepartment.Type, out data)) {
                        switch (data.DEPARTMENTLOGICTYPE) {
                            case DepartmentLogicType.CashLimiter:
                                orderedCashLimiterMap.Add(GetGridFromRoomNumber(savedDepartment.RoomNumber), savedDepartment);
                                break;
                            case DepartmentLogicType.CashGenerator:
                            case DepartmentLogicType.SecondaryCashGenerator:
                                orderedCashGeneratorMap.Add(GetGridFromRoomNumber(savedDepartment.RoomNumber), savedDepartment);
                                break;
                            case DepartmentLogicType.PatientGenerator:
                                orderedPatientGeneratorMap.Add(GetGridFromRoomNumber(savedDepartment.RoomNumber), savedDepartment);
                                break;
                            case DepartmentLogicType.EnergyRegenerator:
                            case DepartmentLogicType.ContentUnlocker:
                            case DepartmentLogicType.Research:
                                orderedAreaDepartmentsMap.Add(GetGridFromRoomNumber(savedDepartment.RoomNumber), savedDepartment);
                                break;
							case DepartmentLogicType.None:
								orderedNotDepartmentsMap.Add (GetGridFromRoomNumber (savedDepartment.RoomNumber), savedDepartment);
								break;
							case DepartmentLogicType.ExpansionFloor:
								orderedExpansionFloorMap.Add (GetGridFromRoomNumber (savedDepartment.RoomNumber), savedDepartment);
								break;
                        }
                    }
                }

                // Grid indices already given a saved department, so that the final pass fills only
                // the rest.
                List<int> usedGridIndices = new List<int>();

                //we follow this order of priority:
                //CashLimiter -> PatientGenerator -> CashGenerator -> AreaDepartments -> NoDepartments -> ExpansionFloor -> Empty
                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedCashLimiterMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedPatientGeneratorMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedCashGeneratorMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedAreaDepartmentsMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedNotDepartmentsMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                foreach (KeyValuePair<int, ProfileDepartmentData> roomEntry in orderedExpansionFloorMap) {
                    StartCoroutine(_departmentContainerList[roomEntry.Key].Init(this, roomEntry.Key, roomEntry.Value.Type));
                    usedGridIndices.Add(roomEntry.Key);
                }

                // Follows the grid index alongside the foreach, since the list enumerates in index
                // order.
                int counter = 0;

                //for all the free space we create empty slots
                foreach (DepartmentContainerLogic departmentContainer in _departmentContainerList) {
                    if (!usedGridIndices.Contains(counter)) {
                        StartCoroutine(departmentContainer.Init(this, counter, DepartmentType.COVERED));
                    }
                    counter++;
                }
            } else {
                GameLog.LogError("Player profile doesn't have a wing index #" + wingIdx);
            }
        }

        //wait until all the logics started completly,
        //if not when it tries to load one object it could
        //happen that the parent is null or any of the needed info.
        bool initReady = true;
        while (true) {
            foreach (DepartmentContainerLogic department in _departmentContainerList) {
                initReady = initReady && department.AssetReady;
            }

            if (initReady == true) {
                break;
            } else {
                yield return null;
                initReady = true;
            }
        }
    }

    /// <summary>
    /// Inserts the floor at the front, in line with grid index 0 being the highest floor.
    /// extendHospital raises the slot count by the floor's department count. addDepartments also
    /// prepends the floor's containers, which shifts every existing grid index up by that count, so
    /// indices held elsewhere, such as _currentSelectedIndex, point at different slots afterwards.
    /// </summary>
    public void AddHospitalFloor(HospitalFloor hospitalFloor, bool addDepartments = false,bool extendHospital = true) {
        _hospitalFloors.Insert(0, hospitalFloor);

        if (extendHospital) {
            ExtendHospital(hospitalFloor.Departments.Count);
        }

        if (addDepartments) {
            _departmentContainerList.InsertRange(0, hospitalFloor.Departments);
        }
    }

    #region Hospital expansions and methods

    /// <summary>
    /// Sets both stored dimensions. For example, 5 rooms on 3 floors gives 15 slots with 5 per row.
    /// </summary>
    public static void ChangeHospitalDimensions(int rooms, int floors) {
        DepartmentsSlots = rooms * floors;
        DepartmentsByRow = rooms;
    }

    /// <summary>
    /// Only the total grows. With the row size unchanged, adding one row's worth of rooms adds one
    /// floor to HospitalFloorCount.
    /// </summary>
    public static void ExtendHospital(int extraRooms) {
        DepartmentsSlots += extraRooms;
    }

    #endregion

    #region Camera-logic methods

    /// <summary>
    /// The camera calls forward straight to InputCamera, so the inspector reference must be set.
    /// </summary>
    public void ZoomToTargetRoom(Vector3 roomPosition) {
        _inputCamera.ZoomToWorldPoint(roomPosition);
    }

    public void ZoomToWholeHospital() {
        _inputCamera.ZoomOutToWholeHospital();
    }

    public void ZoomOut() {
        _inputCamera.ZoomOut();
    }

    public void ZoomOutInstantly() {
        _inputCamera.ZoomOutInstantly();
    }

    /// <summary>
    /// Converts the saved room number to a grid index and aims the camera at that slot's department
    /// button. An index outside the list is logged instead.
    /// </summary>
    public void SetTargetRoomForCameraPosition(int roomNumber, bool useZoomOut) {
        int gridIndex = GetGridFromRoomNumber(roomNumber);
        if (gridIndex >= 0 && gridIndex < _departmentContainerList.Count) {
            _inputCamera.SetTargetPosition(_departmentContainerList[gridIndex].CurrentDepartment.DepartmentImageButton.transform.position,useZoomOut);
        } else {
            GameLog.LogError("Target room number " + roomNumber + " has an invalid grid idx!");
        }
    }

    #endregion

    #region PopUp Confirmations for Rushing and Cancel Construction

    /// <summary>
    /// Requires a selection. It picks the build or upgrade wording and accept handler from the
    /// selected room's state. Because the shared model is updated in place, fields not set here
    /// keep their values from Init or from earlier calls.
    /// </summary>
    public void CancelCurrentDepartmentProcess() {

        if (_currentSelectedIndex < 0) {
			GameLog.LogError ("Current selected index is invalid in CancelCurrentDepartmentProcess");
            return;
        }
        
        DepartmentState roomState = _departmentContainerList[_currentSelectedIndex].GetCurrentRoomState();
        if(roomState == DepartmentState.OnConstruction) {
            _cancelProcessPopUpModel.secondaryTitleKey = _cancelBuildConfirmationTitle;
            _cancelProcessPopUpModel.descriptionTextKey = _cancelBuildConfirmationDescription;

            // OnCancelConstructionConfirmed acts on _currentSelectedIndex at the moment of
            // acceptance, so the selection has to still point at this room when the player
            // confirms.
            _cancelProcessPopUpModel.onAcceptAction = OnCancelConstructionConfirmed;
            _cancelProcessPopUpModel.onDeclineAction = () => {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
        }

        if (roomState == DepartmentState.Upgrading) {
            _cancelProcessPopUpModel.secondaryTitleKey = _cancelUpgradeConfirmationTitle;
            _cancelProcessPopUpModel.descriptionTextKey = _cancelUpgradeConfirmationDescription;

            _cancelProcessPopUpModel.onAcceptAction = OnCancelUpgradeConfirmed;
            _cancelProcessPopUpModel.onDeclineAction = () => {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
        }
      
        Singleton<PopUpManager>.Instance.ShowPopUp(_cancelProcessPopUpModel);
    }

    /// <summary>
    /// Builds a new rush popup model for the selected room on each call, unlike the reused cancel
    /// model.
    /// </summary>
    public void FinishCurrentDepartmentProcess() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in FinishCurrentDepartmentProcess");
            return;
        }
        TimeSpan remainingTime = _departmentContainerList[_currentSelectedIndex].GetCurrentProcessRemainingTime();

        //if the current process remaining time is less that 2 seconds, don't show
        //the pop up.
        if (remainingTime.TotalSeconds < 2) return;

        int costs;
        CurrencyTypes costType;
        // The rush price comes back as a per-hour value plus a currency type. The popup receives
        // it together with the process's total and remaining times.
        _departmentContainerList[_currentSelectedIndex].GetCostsToRushCurrentProcess(out costs, out costType);

        RushConfirmationPopUpModel rushConfirmationModel = new RushConfirmationPopUpModel();
        DepartmentContainerLogic department = _departmentContainerList[_currentSelectedIndex];

        rushConfirmationModel.popUpIndex = PopUpSceneIndex.RushConfirmationPopUp;
        rushConfirmationModel.sceneController = _sceneController;
        rushConfirmationModel.ValueForRushingPerHour = costs;
        rushConfirmationModel.ValueForRushingType = costType;
        rushConfirmationModel.ProcessTotalTime = department.GetCurrentProcessTotalTime();
        rushConfirmationModel.ProcessRemainingTime = department.GetCurrentProcessRemainingTime();
        rushConfirmationModel.DepartmentType = department.GetCurrentRoomType();
        rushConfirmationModel.DepartmentIndex = _currentSelectedIndex;
        rushConfirmationModel.State = department.GetCurrentRoomState();
        rushConfirmationModel.DepartmentLevel = department.CurrentDepartment.CurrentLevel;
        rushConfirmationModel.DepartmentObjectLogic = department.CurrentDepartment;

        DepartmentState roomState = _departmentContainerList[_currentSelectedIndex].GetCurrentRoomState();
        rushConfirmationModel.DepartmentState = roomState;

        // Title, description and accept handler depend on the state. Both branches share the
        // decline text and log the same UI analytics id when the player declines.
        if (roomState == DepartmentState.OnConstruction) {
            rushConfirmationModel.titleTextKey = _finishBuildConfirmationTitle;
            rushConfirmationModel.descriptionTextKey = _finishBuildConfirmationDesc;
            rushConfirmationModel.buttonDeniedTextKey = _finishBuildConfirmationDeclineText;


            rushConfirmationModel.OnDoRushAction = OnFinishConstructionConfirmed;
            rushConfirmationModel.onDeclineAction = () => {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
                Singleton<AnalyticsManager>.Instance.UiElement("FIPU_001");
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
        }

        if (roomState == DepartmentState.Upgrading) {
            rushConfirmationModel.titleTextKey = _finishUpgradingConfirmationTitle;
            rushConfirmationModel.descriptionTextKey = _finishUpgradingConfirmationDesc;
            rushConfirmationModel.buttonDeniedTextKey = _finishBuildConfirmationDeclineText;


            rushConfirmationModel.OnDoRushAction = OnFinishUpgradeConfirmed;
            rushConfirmationModel.onDeclineAction = () => {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
                Singleton<AnalyticsManager>.Instance.UiElement("FIPU_001");
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
        }

        Singleton<PopUpManager>.Instance.ShowPopUp(rushConfirmationModel);
    }

	/// <summary>
	/// Forwards edit mode to every container and leaves the selection index untouched.
	/// </summary>
	public void ToggleEditMode(bool enable)
	{
		foreach (DepartmentContainerLogic department in _departmentContainerList)
		{
			department.ToggleEditMode(enable);
		}
	}

    #endregion

    #region Department State Calls
    /// <summary>
    /// Asks only the selected container's own capacity rule. The construction/upgrade state check
    /// lives in AddStaffToSelectedRoom.
    /// </summary>
    public bool CanAddStaffToCurrentDepartment() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in CanAddStaffToCurrentDepartment");
            return false;
        }
        return _departmentContainerList[_currentSelectedIndex].CanAddCharacterToRoom();
    }

    /// <summary>
    /// Staff can be added only while the room is neither under construction nor upgrading.
    /// Otherwise a warning is logged and false is returned.
    /// </summary>
    public bool AddStaffToSelectedRoom(int staffId) {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in AddStaffToSelectedRoom"); 
            return false; 
        }

        DepartmentState state = _departmentContainerList[_currentSelectedIndex].GetCurrentRoomState();
        if (state != DepartmentState.OnConstruction && state != DepartmentState.Upgrading) {
            return _departmentContainerList[_currentSelectedIndex].AddCharacterToRoom(staffId);
        } else {
            GameLog.LogWarning("AddStaffToSelectedRoom error: Trying to add staff in invalid state " +  state.ToString());
            return false;
        }

        
    }

    /// <summary>
    /// Same state rule as AddStaffToSelectedRoom, but for any grid index. Only a negative index is
    /// rejected up front.
    /// </summary>
    public bool AddStaffToRoom(int gridIdx ,int staffId) {
        if ( gridIdx < 0) {
            GameLog.LogError("GridIdx selected index is invalid in AddStaffToRoom"); 
            return false; 
        }

        DepartmentState state = _departmentContainerList[gridIdx].GetCurrentRoomState();
        if (state != DepartmentState.OnConstruction && state != DepartmentState.Upgrading) {
            return _departmentContainerList[gridIdx].AddCharacterToRoom(staffId);
        } else {
            GameLog.LogWarning("AddStaffToSelectedRoom error: Trying to add staff in invalid state " + state.ToString());
            return false;
        }

    }

    /// <summary>
    /// Returns false both when the staff member is not assigned and when there is no valid
    /// selection, so a caller cannot tell the two cases apart.
    /// </summary>
    public bool IsStaffAssignedToSelectedRoom(int staffID) {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in IsStaffAssignedToSelectedRoom"); 
            return false; 
        }

        if (_departmentContainerList[_currentSelectedIndex] != null) {
            return _departmentContainerList[_currentSelectedIndex].IsStaffAssignedToDepartment(staffID);
        } else {
            GameLog.LogError("Container index " + _currentSelectedIndex + " is null!!");
            return false;
        }
    }

    /// <summary>
    /// Returns null rather than an empty list when there is no selection or the container is
    /// missing.
    /// </summary>
    public List<int> GetStaffAssignedToSelectedRoom() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in GetStaffAssignedToSelectedRoom"); 
            return null; 
        }

        if (_departmentContainerList[_currentSelectedIndex] != null) {
            return _departmentContainerList[_currentSelectedIndex].GetStaffAssignedToSelectedRoom();
        } else {
            GameLog.LogError("Container index " + _currentSelectedIndex + " is null!!");
            return null;
        }
    }

    public void RemoveStaffFromCurrentDepartment(int staffId) {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in RemoveStaffFromCurrentDepartment"); 
            return; 
        }

        if (_departmentContainerList[_currentSelectedIndex] != null) {
            _departmentContainerList[_currentSelectedIndex].RemoveStaffToDepartment(staffId);
        } else {
            GameLog.LogError("Container index " + _currentSelectedIndex + " is null!!");
        }
    }

    /// <summary>
    /// Skips the selection check and uses gridIdx directly, so the index must be inside the list.
    /// </summary>
    public void RemoveStaffFromDepartment(int gridIdx, int staffId) {
        if (_departmentContainerList[gridIdx] != null) {
            _departmentContainerList[gridIdx].RemoveStaffToDepartment(staffId);
        } else {
            GameLog.LogError("Container index " + gridIdx + " is null!!");
        }
    }

    /// <summary>
    /// A return of -1 marks no selection or a missing container, so a negative efficiency means the
    /// value is unavailable.
    /// </summary>
    public float GetCurrentDepartmentEfficiency() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in GetCurrentDepartmentEfficiency"); 
            return -1f; 
        }

        if (_departmentContainerList[_currentSelectedIndex] != null) {
            return _departmentContainerList[_currentSelectedIndex].GetDepartmentEfficiency();
        } else {
            GameLog.LogError("Container index " + _currentSelectedIndex + " is null!!");
            return -1f;
        }
    }

    /// <summary>
    /// Passive mission start and end are forwarded to the container at the given grid index, which
    /// must be inside the list.
    /// </summary>
    public void startPassiveMission(int gridIdx, ProfileProcessingPassiveMissionData passiveMission) {
        if (_departmentContainerList[gridIdx] != null) {
            _departmentContainerList[gridIdx].startPassiveMission(passiveMission);
        } else {
            GameLog.LogError("Container index " + gridIdx + " is null!!");
        }
    }

    public void endPassiveMission(int gridIdx, ProfileProcessingPassiveMissionData passiveMission) {
        if (_departmentContainerList[gridIdx] != null) {
            _departmentContainerList[gridIdx].endPassiveMission(passiveMission);
        } else {
            GameLog.LogError("Container index " + gridIdx + " is null!!");
        }
    }
    #endregion

    #region Toggle Construction Selection State

    /// <summary>
    /// Turns placement highlighting on or off for every slot. A slot is highlighted only when
    /// activating, the slot is COVERED, it passes the optional index filter (null or empty means no
    /// filtering), and the room described by data fits there. When activating with any COVERED
    /// slot, data must be non-null, because the fit checks read it.
    /// </summary>
    public void ToggleSelectionState(bool activate, DepartmentDataEntriesData data = null, List<int> gridIdxFilter = null) {
        _sceneController.OnToggleSelectionMode(activate);
        // Any open selection is cleared before placement highlighting starts. Passing the selected
        // index to OnRoomDeselection always leaves the index at -1.
        if (activate && _currentSelectedIndex > -1) {
            OnRoomDeselection(_currentSelectedIndex);
        }

        // With no data, zero slots are needed and the multi-slot loop does not run.
        int roomSlotsNeeded = data != null ? data.Slotsneeded : 0;
        int gridIdx = 0;
        int idxsFiltered = 0;
        foreach (DepartmentContainerLogic container in _departmentContainerList) {
            bool toggleOn = activate;
            if (container.GetCurrentRoomType() != DepartmentType.COVERED)
                toggleOn = false;

            if (gridIdxFilter != null && gridIdxFilter.Count > 0 && !gridIdxFilter.Contains(gridIdx))
                toggleOn = false;
            
            if (toggleOn) {
                int currentFloorIdx = 0;
                int floorIdx = GetFloorFromGrid(gridIdx);
                // Zero-based position within the row, used for the border alignment check.
                int buildPos = GetPosInFloorFromGrid(gridIdx) - 1;
                //Discard those that cannot be built
                if (CheckFloorAvailability(currentFloorIdx, gridIdx, data)) {
                    toggleOn = false;
                }else if (data.Forcetoborderstoconstruct && (buildPos) % roomSlotsNeeded != 0) {
                    toggleOn = false;
                } else {
                    // Each extra slot the room would cover must stay in the same row and be
                    // COVERED. Example with 4 per row: a 2-slot room at grid 3 fails because 3+1 =
                    // 4 starts the next row, while at grid 1 it needs grid 2 to be COVERED.
                    for (int i = 1; i < roomSlotsNeeded ; i++) {
                        if ((gridIdx + i) % DepartmentsByRow == 0) {
                            toggleOn = false;
                        } else {
                            if (gridIdx < DepartmentsSlots - i &&  _departmentContainerList[gridIdx + i].GetCurrentRoomType() != DepartmentType.COVERED) { 
                                toggleOn = false;
                            }
                        }
                    }
                }
            }
            container.ToggleSelectionMode(toggleOn);
            if (toggleOn) {
                ++idxsFiltered;
            }
            ++gridIdx;
        }

        //if all the containers are off and we toggle on, it means that there is an error with the filter
        //we should remove the filter.
        if(activate && idxsFiltered == 0 && gridIdxFilter != null) {
            GameLog.LogWarning("the filter doesn't let us construct in any place (probably a bug), remove the filter");
            ToggleSelectionState(activate, data, null);
        }

    }

    /// <summary>
    /// Buys the room type chosen in the scene controller and records it in the profile at
    /// gridIndex. The owned count is read before the purchase, so it is the number owned before
    /// this one, and expansion floors use one less as their store index. Selection state is closed
    /// whether or not the type lookup succeeds.
    /// </summary>
    public void SetRoomAsConfirmedForBuilding(int gridIndex) {
        DepartmentDataEntriesData data = null;
        if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(_sceneController.SelectionTargetRoom, out data)) {
            int currentFloor = 0;
            int ownedRoomCount = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(data.DEPARTMENTTYPE, currentFloor);
            string storeId = SlotManager.departmentStoreId(data.DEPARTMENTTYPE, (data.DEPARTMENTTYPE != DepartmentType.EXPANSION_FLOOR) ? ownedRoomCount : ownedRoomCount - 1);
            string eventName = Singleton<AnalyticsManager>.Instance.getDepartmentAnalyticEventName(data.DEPARTMENTTYPE, ownedRoomCount);
            string reason = (data.DEPARTMENTTYPE != DepartmentType.EXPANSION_FLOOR) ? Constants.REASON_DEPARTMENT : Constants.REASON_HOSPITAL_EXPANSION;

            Singleton<SlotManager>.Instance.buyBundle(storeId, PlayerDataUpdateReasons.ItemBought, eventName, reason);

            checkForTutorialStepEvent(data.DEPARTMENTTYPE, ownedRoomCount);

            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);

            if (data.DEPARTMENTTYPE != DepartmentType.EXPANSION_FLOOR) {
                DepartmentType type = data.DEPARTMENTTYPE;
                int roomNumber = GetRoomNumberFromGrid(gridIndex);

                // The first slot gets the real type and each further slot gets an EMPTY entry on
                // consecutive room numbers. For example, a 3-slot room at 302 writes 302 with its
                // type and 303 and 304 as EMPTY, the layout Init later rebuilds from.
                for (int i = 0; i < data.Slotsneeded; i++) {
                    Singleton<ProfileManager>.Instance.CreateNewDepartmentEntry(currentFloor, roomNumber + i, type, PlayerDataUpdateReasons.ItemBought);
                    type = DepartmentType.EMPTY;
                }
            }
        }

        _sceneController.DeactivateSelectionState();
    }

    /// <summary>
    /// Sends the tutorial analytics step only for the first operating room, since ownedAmount is
    /// the count before the purchase. It then restarts the step timer so the next step is measured
    /// from now.
    /// </summary>
    private void checkForTutorialStepEvent(DepartmentType purchasedDepartment, int ownedAmount) {
        //since the first operating room is purchased we have to send the tutorial step event
        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil()) {
            if (purchasedDepartment == DepartmentType.OPERATING_ROOM && ownedAmount == 0) {
                TimeSpan duration = Singleton<TimeManager>.Instance.CurrentTime - _sceneController.TutorialStepStartTime;
                Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("011", "RoomConstruction", "010", "RoomMission", duration);
                _sceneController.TutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
            }
        }
    }

    #endregion
    
    #region Department Coordinate Helpers

    /// <summary>
    /// The room number is the floor times 100 plus the 1-based position. With 3 floors of 4, grid 5
    /// is floor 3-1 = 2 at position 2, giving room 202.
    /// </summary>
    public static int GetRoomNumberFromGrid(int gridIndex) {
        int floorIndex = GetFloorFromGrid(gridIndex);
        int positionInFloor = GetPosInFloorFromGrid(gridIndex);
        return (floorIndex * 100) + positionInFloor;
    }

    /// <summary>
    /// Requires at least one department on the floor, since the wing index is read from the first
    /// one. Each slot's profile entry is removed by its room number and the slot reverts to COVERED
    /// before the completion effect plays.
    /// </summary>
    public void CompleteHospitalExpansionConstructionFloor(HospitalFloor hospitalFloorContainer) {

        //first we reset the map for this floor in the profile
        Singleton<ProfileManager>.Instance.LocalProfileData.FinishHospitalFloorExpansion(hospitalFloorContainer.Departments[0].WingIdx);

        foreach (DepartmentContainerLogic department in hospitalFloorContainer.Departments) {
            Singleton<ProfileManager>.Instance.RemoveDepartmentEntry(
                department.WingIdx,
                GetRoomNumberFromGrid(department.GridIndex));
            department.ChangeRoomToCovered();
        }

        hospitalFloorContainer.PlayCompletedConstructionFloorVFX();
    }

    /// <summary>
    /// Inverse of GetRoomNumberFromGrid. Floors count down from the start of the list, so higher
    /// floors get lower grid indices. Room 202 with 3 floors of 4 gives (3-2)*4 + 2 - 1 = 5.
    /// </summary>
    public static int GetGridFromRoomNumber(int roomNumber) {
        int totalFloors = DepartmentsSlots / DepartmentsByRow;
        int floorIndex = roomNumber / 100;
        int posInFloor = roomNumber % 100;

        int firstGridInFloor = (totalFloors - floorIndex) * (DepartmentsByRow);

        return firstGridInFloor + posInFloor - 1;
    }

    /// <summary>
    /// Grid 0 is on the highest floor. With 3 floors of 4, grids 0-3 are floor 3 and grids 8-11 are
    /// floor 1.
    /// </summary>
    public static int GetFloorFromGrid(int gridIndex) {
        int totalFloors = DepartmentsSlots / DepartmentsByRow;
        return totalFloors - (gridIndex / (DepartmentsByRow));
    }

    /// <summary>
    /// Positions are 1-based within the row, so grid 5 with 4 per row is position 2.
    /// </summary>
    public static int GetPosInFloorFromGrid(int gridIndex) {
        return 1 + (gridIndex % (DepartmentsByRow));
    }
    #endregion

    #region Generic methods for containers

    /// <summary>
    /// An out-of-range index is ignored without logging, here and in ResetTargetRoom.
    /// </summary>
    public void CleanTargetRoom(int roomIndex) {
        if (roomIndex < _departmentContainerList.Count && roomIndex >= 0) {
            _departmentContainerList[roomIndex].ChangeRoomToEmpty();
        }
    }

    public void ResetTargetRoom(int roomIndex) {
        if (roomIndex < _departmentContainerList.Count && roomIndex >= 0) {
            _departmentContainerList[roomIndex].ChangeRoomToCovered();
        }
    }

    /// <summary>
    /// Returns true when the slot's floor is not allowed for the room: above the lower of
    /// Maxminfloor[0] and the floor count, or below Maxminfloor[1]. Example: limits {5, 2} with 3
    /// floors allow only floors 2 and 3.
    /// </summary>
    private bool CheckFloorAvailability(int wingIdx, int gridIdx, DepartmentDataEntriesData roomData) {
        int floor = GetFloorFromGrid(gridIdx);
        return (floor > Mathf.Min(roomData.Maxminfloor[0], HospitalFloorCount ) || floor < roomData.Maxminfloor[1]);
    } 

    /// <summary>
    /// Looks in grid order for a run of consecutive COVERED slots on allowed floors within one row.
    /// A row start resets the run before counting, so runs never span two floors. The count is
    /// compared after the increment, so a slots value below 1 never matches and the result is
    /// false. The border alignment from ToggleSelectionState is not checked here.
    /// </summary>
    public bool IsConstructionPossible(int slots, DepartmentDataEntriesData data) {
        int count = 0;
        int wingIdx = 0;
        if (data.DEPARTMENTTYPE == DepartmentType.EXPANSION_FLOOR) {
            //expansion floor can be built everywhere
            return true;
        } else {
            for (int i = 0; i < _departmentContainerList.Count; i++) {
                int floor = GetFloorFromGrid(i);
                //Discard those that cannot be built
                if (CheckFloorAvailability(wingIdx, i, data)) {
                    count = 0;
						} else if (_departmentContainerList [i].GetCurrentRoomType ()
						        == DepartmentType.COVERED) {
                    if (i % DepartmentsByRow == 0) {
                        count = 0;
                    }
                    count++;
                    if (count == slots) {
                        return true;
                    }
                } else {
                    count = 0;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Stop, and instant build below, act on any grid index with no bounds or state check.
    /// </summary>
    public void StopTargetRoomConstruction(int idx) {
        _departmentContainerList[idx].StopRoomConstruction();
    }

    public void InstantContructionForRoom(int idx) {
        _departmentContainerList[idx].SelectAndBuildRoom();
    }

    #endregion

    #region Cancellation Calls

    /// <summary>
    /// The sound plays and the popup closes before the selection check, so the popup is dismissed
    /// even without a selection. A refund is paid only when the container reports that the cancel
    /// went through.
    /// </summary>
    public void OnCancelConstructionConfirmed() {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in OnCancelConstructionConfirmed");
            return;
        }
        bool confirmed = _departmentContainerList[_currentSelectedIndex].CancelRoomConstruction();

        if (confirmed) {
            int currentFloor = 0;
            DepartmentDataEntriesData data = null;
            DepartmentType departmentType = _departmentContainerList[_currentSelectedIndex].CurrentDepartment.DepartmentType;
            if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(departmentType, out data)) {
                int ownedRoomCount = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(departmentType, currentFloor);
				int costToReturn;
				CurrencyTypes costReturnType;
				bool isExpansionFloor = (departmentType == DepartmentType.EXPANSION_FLOOR);
				// The refund base is the bundle price at the same store index used when buying, so
				// an expansion floor again uses the owned count minus one.
				Singleton<SlotManager>.Instance.getBundlePrice (SlotManager.departmentStoreId (data.DEPARTMENTTYPE, (!isExpansionFloor) ? ownedRoomCount : (ownedRoomCount - 1)), out costToReturn, out costReturnType);

				string reason = (!isExpansionFloor) ? Constants.REASON_DEPARTMENT_CONSTRUCTION : Constants.REASON_HOSPITAL_EXPANSION;
				string eventName = _departmentContainerList [_currentSelectedIndex].CurrentDepartment.getDepartmentAnalyticEventName ();

				ReturnCurrencyOnCanceledProcess (GeneralDataEntriesId.DepartmentCancelBuildReturnPercentage, costToReturn, reason, eventName);
            }

            OnRoomDeselection(_currentSelectedIndex);
            _sceneController.DepartmentGroupLogic.OnHideDepartmentGroup();
        }
    }

    /// <summary>
    /// Rushing a build stops the container's timer, lets the scene controller finish the room, and
    /// counts the rush in the profile.
    /// </summary>
    public void OnFinishConstructionConfirmed() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogWarning("Trying to finish the construction of a room that is no longer selected");
            return;
        }
        StopTargetRoomConstruction(_currentSelectedIndex);

        _sceneController.SetTargetRoomIndexAsFinished(_currentSelectedIndex);

        //Rush analytics
        Singleton<ProfileManager>.Instance.AddRushConstruction();

    }

    /// <summary>
    /// Refunds a percentage of a cost as soft currency. The rule's value is a percent, so 40 turns
    /// a cost of 250 into (int)(250 * 0.4) = 100, and any fraction is truncated. With no rule entry
    /// the percentage stays 0 and 0 is given. Returns the amount paid.
    /// </summary>
    private int ReturnCurrencyOnCanceledProcess(GeneralDataEntriesId returnPercentageRule, int totalProcessCost, string reasonDetails, string location) {
        float returnPercentage = 0f;

        GeneralDataData data;
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(returnPercentageRule, out data)) {
            returnPercentage = data.Floatvalue / 100f;
        }

        int returnCurrencyValue = (int)(totalProcessCost * returnPercentage);

        Singleton<SlotManager>.Instance.giveCurrency(returnCurrencyValue, CurrencyTypes.SoftCurrency, Constants.REASON_CANCEL, location, true, reasonDetails);

        return returnCurrencyValue;
    }

    /// <summary>
    /// Returns the first match in grid order, so the highest floor wins, or null when nothing
    /// matches.
    /// </summary>
    public DepartmentContainerLogic GetFirstDepartmentOfType(DepartmentType type) {
        return _departmentContainerList.FirstOrDefault(department => department.GetCurrentRoomType() == type);
    }

    /// <summary>
    /// Reads each container's current department, so every container needs one when this is called.
    /// </summary>
    public List<DepartmentObjectLogic> GetDepartmentsInConstruction() {
        return _departmentContainerList
            .Where(department => department.CurrentDepartment.State == DepartmentState.OnConstruction)
            .Select(department => department.CurrentDepartment)
            .ToList();
    }

    public DepartmentObjectLogic GetFirstDepartmentOfTypeInConstruction(DepartmentType type) {
        var departments = GetDepartmentsInConstruction();
        return departments.FirstOrDefault(department => department.DepartmentType == type);
    }

    /// <summary>
    /// Mirrors the construction cancel, but the refund base is the department's upgrade cost as
    /// read after CancelUpgrading. The scene controller is told the upgrade ended before
    /// deselection.
    /// </summary>
    public void OnCancelUpgradeConfirmed() {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in OnCancelUpgradeConfirmed");
            return;
        }
        bool confirmed = _departmentContainerList[_currentSelectedIndex].CancelUpgrading();

        if (confirmed) {
            int costToReturn;
            CurrencyTypes costReturnType;
            _departmentContainerList[_currentSelectedIndex].CurrentDepartment.GetCostToUpgrade(out costToReturn, out costReturnType);

            string reason = Constants.REASON_DEPARTMENT_UPGRADE;
            string eventName = _departmentContainerList[_currentSelectedIndex].CurrentDepartment.getDepartmentAnalyticEventName();

            ReturnCurrencyOnCanceledProcess(GeneralDataEntriesId.DepartmentCancelUpgradeReturnPercentage, costToReturn, reason, eventName);
            _sceneController.FinishUpgradingInRoomIndex(_currentSelectedIndex);

            OnRoomDeselection(_currentSelectedIndex);
            _sceneController.DepartmentGroupLogic.OnHideDepartmentGroup();
        }
    }

    /// <summary>
    /// Rushing an upgrade stops it on the container, finishes it through the scene controller, then
    /// counts the rush.
    /// </summary>
    public void OnFinishUpgradeConfirmed() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogWarning("Trying to finish the upgrade of a room that is no longer selected");
            return;
        }
        StopTargetRoomUpgrading(_currentSelectedIndex);

        _sceneController.FinishUpgradingInRoomIndex(_currentSelectedIndex);


        //Rush analytics 
        Singleton<ProfileManager>.Instance.AddRushUpgrade();
    }

    public void StopTargetRoomUpgrading(int idx) {
        _departmentContainerList[idx].StopRoomUpgrading();
    }

    #endregion

    #region Room Status Calls
    /// <summary>
    /// Without a selection the status getters return NONE, NONE or 0, and only the level getter
    /// logs an error.
    /// </summary>
    public StaffCategory GetRequiredStaffForCurrentDepartment() {
        if (_currentSelectedIndex < 0) {
            return StaffCategory.NONE;
        }
        return _departmentContainerList[_currentSelectedIndex].GetCurrentRoomRequiredStaff();
    }

    public DepartmentType GetCurrentDepartmentType() {
        if (_currentSelectedIndex < 0) {
            return DepartmentType.NONE;
        }
        return _departmentContainerList[_currentSelectedIndex].GetCurrentRoomType();
    }

    public int GetCurrentDepartmentLevel() {
        if (_currentSelectedIndex < 0) {
            GameLog.LogError("Current selected index is invalid in GetCurrentDepartmentLevel");
            return 0;
        }
        return _departmentContainerList[_currentSelectedIndex].GetCurrentRoomLevel();
    }
    #endregion

    #region Room State Change

    /// <summary>
    /// A tap is ignored during construction selection or when native input is off. Tapping the
    /// selected room only deselects it. Tapping another room deselects the old one, plays the new
    /// room's type sound, selects it and resets the HUD container button.
    /// </summary>
    public void OnRoomSelection(int gridIndex) {
        if (_sceneController.IsInSelectionState() || !Singleton<InputManager>.Instance.NativeInputIsActive) {
            return;
        }
        

        if (OnRoomDeselection(gridIndex)) {
            switch (_departmentContainerList[gridIndex].GetCurrentRoomType()) {
                case DepartmentType.NONE:
                    break;
                case DepartmentType.RECEPTION:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.Reception); 
                    break;
                case DepartmentType.AMBULANCE_DEPT:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.AmbulanceGarage); 
                    break;
                case DepartmentType.WARD:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.Ward); 
                    break;
                case DepartmentType.OPERATING_ROOM:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.OperatingRoom); 
                    break;
                case DepartmentType.BREAK_ROOM:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.BreakRoom); 
                    break;
                case DepartmentType.EXAMINATION_ROOM:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ExaminationRoom);
                    break;
                case DepartmentType.ICU:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ICU); 
                    break;
                case DepartmentType.EMERGENCY_ROOM:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.EmergencyRoom); 
                    break;
                case DepartmentType.CLEAN_ROOM:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.CleanRoom); 
                    break;
                default:
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonUpgrade);
                    break;
            }

            _currentSelectedIndex = gridIndex;
            _departmentContainerList[_currentSelectedIndex].SetRoomAsSelected();
            _sceneController.HudLogic.ResetContainerButton();
        }
    }

    /// <summary>
    /// Clears the selection and calls DeselectRoom on the previously selected container. It returns
    /// false only when gridIndex was already the selected slot, which OnRoomSelection reads as a
    /// toggle-off. With nothing selected it does nothing and returns true.
    /// </summary>
    private bool OnRoomDeselection(int gridIndex) {
        bool deselecting = true;
        if (_currentSelectedIndex == gridIndex && gridIndex != -1) {
            _departmentContainerList[_currentSelectedIndex].DeselectRoom();
            deselecting = false;
        }
        if (_currentSelectedIndex != -1) {
            if (deselecting) {
                _departmentContainerList[_currentSelectedIndex].DeselectRoom();
            }
        }
        _currentSelectedIndex = -1;
        return deselecting;
    }

    public bool IsDepartmentSelected(int gridIndex) {
        return _currentSelectedIndex == gridIndex;
    }

    /// <summary>
    /// Clears the index without calling DeselectRoom on the previously selected container, then
    /// runs the attention action of the room at idx directly.
    /// </summary>
    public void ForceOnAttentionButtonClick(int idx) {
        _currentSelectedIndex = -1;
        _departmentContainerList[idx].CurrentDepartment.OnAttentionButtonClick();
    }

    /// <summary>
    /// Passes the current index itself, so any selection is simply cleared and the return value is
    /// ignored.
    /// </summary>
    public void DeselectLastRoom() {
        OnRoomDeselection(_currentSelectedIndex);
    }

    #endregion

    /// <summary>
    /// Destroys each container's room object and skips null entries. The containers stay in the
    /// list.
    /// </summary>
    public void DestroyAllDepartments() {
        foreach (DepartmentContainerLogic dLogic in _departmentContainerList) {
            if (dLogic != null) {
                dLogic.DestroyCurrentRoomObject();
            }
        }
    }
}
