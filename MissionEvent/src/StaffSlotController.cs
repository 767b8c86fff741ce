/*
 * Drives one staff slot in the hospital UI. initForSelection or initLocked puts the slot in a
 * mode, and setState swaps the child objects shown for occupied, available or locked. onClickSlot
 * sends a click to the staff tray, a contextual menu, the staff info scene or the boost indicator,
 * depending on the click type. Staff picked for the slot arrive through selectStaffForSlot and
 * leave through removeStaffFromSlot, and both report to the owner through staffSelectedEvent with
 * the slot number. When initForDepartmentLayout has supplied an edit logic, opening and closing
 * the selection or the menu also drives its layout animation, so that call has to come before
 * initForSelection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StaffSlotController : MonoBehaviour
{
    public enum SlotState
    {
        Occupied,
        Available,
        Locked
    }

    public enum OccupiedSlotClickType
    {
        Default,
        ContextualMenu,
        SelectOnTray,
        ResearchDetail
    }

    [SerializeField] private Button _slotButton;
    [SerializeField] private GameObject _occupied;
    /// <summary>
    /// The card that shows the occupying staff; GetStaffInfoCard returns it so the sorter can read
    /// its ProfileData.
    /// </summary>
    [SerializeField] private StaffInfoCard _occupiedInfo;
    [SerializeField] private GameObject _busy;

    [SerializeField] private GameObject _available;
    [SerializeField] private GameObject _availableNoCollisionContainer;
    [SerializeField] private GameObject _contextualMenu;

    /// <summary>
    /// Indexed by (int)StaffCategory in initForSelection, so the list needs an entry at every
    /// category value used or that line throws.
    /// </summary>
    [SerializeField] [Tooltip("Image order as StaffCategory enum.")] 
    private List<Sprite> _staffCategoryImageGroup = new List<Sprite>();
    [SerializeField] private Image _staffImage;

    [SerializeField] private GameObject _locked;
    [SerializeField] private GameObject _selection;

    [SerializeField] private StaffSlotRequirementsController _requirements;
    [SerializeField] private GameObject _okMarker;

    /// <summary>
    /// Set only by initForDepartmentLayout. Every use checks it for null, so slots outside
    /// department editing skip the layout animation and the edit-mode highlight setup.
    /// </summary>
    private DepartmentEditStaffLogic _editLogic;

    [SerializeField] private ButtonHighlightController _availableHighlightController;
    [SerializeField] private ButtonHighlightController _occupiedHighlightController;

    [SerializeField] private GameObject _statObject;
    [SerializeField] private Image _statImage;
    [SerializeField] private Text _statLevel;
    /// <summary>
    /// Indexed by (int)TrainingItemTypes in showStat, in enum order.
    /// </summary>
    [SerializeField] private Sprite[] _statIcons;

    // needed variables
    public delegate bool FilterSpecificStaffEventHandler(int staffId);
    /// <summary>
    /// initForSelection assigns this with =, which replaces any earlier handler, and
    /// onClickAvailableSlot passes it on to the staff tray.
    /// </summary>
    public event FilterSpecificStaffEventHandler filterSpecificStaffEvent;

    public delegate void staffSelectedEventHandler(int slot, ProfileStaffData staffData);
    /// <summary>
    /// Raised with the slot number and the new staff, or with null when the staff is removed.
    /// </summary>
    public event staffSelectedEventHandler staffSelectedEvent;

    private SlotState _state;
    /// <summary>
    /// Chooses what a click on an occupied slot does; see onClickOccupiedSlot.
    /// </summary>
    private OccupiedSlotClickType _slotClick;

    private StaffCategory _staffNeeded;
    private TrainingItemTypes _statNeeded;

    private bool _sortOrderNeededIsDescending;
    
    private int _slotNumber;
    private HospitalMainViewController _hospitalController;

    private ProfileStaffData _currentStaffData;
    private StaffDataEntriesData _currentStaffConfigData;
    public SlotState State
    {
        get { return _state; }
    }

    public ProfileStaffData CurrentStaffData
    {
        get { return _currentStaffData; }
    }

    public StaffDataEntriesData CurrentStaffConfigData
    {
        get { return _currentStaffConfigData; }
    }

    #region Staff Slot for editing
    public void initForDepartmentLayout(DepartmentEditStaffLogic editLogic)
    {
        _editLogic = editLogic;
    } 

    /// <summary>
    /// A finished mission always shows the OK marker. An empty slot shows the full requirement
    /// list, and an occupied slot shows OK or only the requirements its staff does not meet. While
    /// the mission is in progress the requirement panel stays hidden but is still filled in.
    /// </summary>
    public void CheckMissionRequirements(int energyrequired, TrainingItemTypes statRequired, int statLevelRequired, StaffCategory targetCategory, bool missionInProgress, bool missionFinished)
    {
        if (missionFinished)
        {
            _requirements.gameObject.SetActive(false);
            _okMarker.gameObject.SetActive(true);

            return;
        }

        if (_currentStaffData == null) // Not staff occupying this slot
        {
            _requirements.gameObject.SetActive(!missionInProgress);
            _okMarker.gameObject.SetActive(false);

            _requirements.Initialize(energyrequired, targetCategory, statRequired, statLevelRequired);
        }
        else 
        {
            // True when current energy is below the requirement.
            bool lacksEnergy = (_currentStaffData.EnergyCurrentFloat < energyrequired);
            // True when the staff's level in the required stat is below the required level.
            bool lacksStatLevel = (_currentStaffData.getCurrentLevelForTrainingStat(statRequired) < statLevelRequired);

            if (!lacksEnergy && !lacksStatLevel)
            {
                _requirements.gameObject.SetActive(false);
                _okMarker.gameObject.SetActive(true);
            }
            else                                        // It is not ok, needs help
            {
                _requirements.gameObject.SetActive(!missionInProgress);
                _okMarker.gameObject.SetActive(false);

                // Met requirements are passed as 0. Example: required energy 50 and stat level 3
                // with staff at 60 energy and level 2 gives Initialize(0, NONE, stat, 3). The
                // category is NONE because the slot is already filled.
                var energyToShow = (!lacksEnergy) ? 0 : energyrequired;
                var statLevelToShow = (!lacksStatLevel) ? 0 : statLevelRequired;
                _requirements.Initialize(energyToShow, StaffCategory.NONE, statRequired, statLevelToShow);
            }
        }
    }
    #endregion



    /// <summary>
    /// Sets up the slot for choosing or showing staff. The slot goes to Occupied when
    /// currentStaffData is non-null and to Available otherwise.
    /// </summary>
    public void initForSelection(int slotNumber, StaffCategory staffCategory, TrainingItemTypes statType, bool hasCollision, 
                                ProfileStaffData currentStaffData, HospitalMainViewController hospitalController,
                                FilterSpecificStaffEventHandler fss, bool filterStaffOnTask, staffSelectedEventHandler sse,
                                OccupiedSlotClickType clickType = OccupiedSlotClickType.ContextualMenu, bool useEditModeEnergyHUD = false,
                                bool descendingStaffSortOnTray = true, bool forTray = false)
    {
        _slotNumber = slotNumber;
        _staffNeeded = staffCategory;
        _statNeeded = statType;
        _staffImage.sprite = _staffCategoryImageGroup[(int)staffCategory];

        filterSpecificStaffEvent = fss;
        _filterStaffOnTask = filterStaffOnTask;
        staffSelectedEvent = sse;
        
        // setState(Available) reads this flag to choose between the normal and the no-collision
        // look, so it must be set before the setState calls below.
        _slotButton.interactable = hasCollision;
        _hospitalController = hospitalController;
        _slotClick = clickType;
        _currentStaffData = currentStaffData;
        _sortOrderNeededIsDescending = descendingStaffSortOnTray;
        _statObject.SetActive(false);

        // Edit-mode highlights are set up only when the slot has a selection object and an edit
        // logic. The occupied highlight is keyed by staff type when occupied, otherwise by
        // department type.
        if (_selection != null)
        {
            _selection.SetActive(false);

            if (_editLogic != null)
            {
                _editLogic.ExecuteLayoutAnimation(true);
                _availableHighlightController.Initialize(_editLogic.DepartmentObjectLogic.DepartmentType.ToString());
                
                if (_currentStaffData != null)
                {
                    _occupiedHighlightController.Initialize(_currentStaffData.StaffTypeID);
                }
                else
                {
                    _occupiedHighlightController.Initialize(_editLogic.DepartmentObjectLogic.DepartmentType.ToString());
                }

                HighlightManager.Instance.RequestHighlightRefresh();
            }                       
        }

        if (_currentStaffData != null)
        {
            setState(SlotState.Occupied);

            // When the staff type id is missing from the configuration map, the slot still shows
            // as occupied, but the card and _currentStaffConfigData keep their previous contents.
            if (DataManager.Instance.StaffConfigurationDataMap.TryGetValue(_currentStaffData.StaffTypeID, out StaffDataEntriesData staffConfig))
            {
                _occupiedInfo.SetStaffInfo(_currentStaffData.StaffID, staffConfig, true, useEditModeEnergyHUD);
                _currentStaffConfigData = staffConfig;

                // Outside department editing, the occupied highlight is keyed by staff type,
                // except for SelectOnTray slots.
                if (_editLogic == null && clickType != OccupiedSlotClickType.SelectOnTray)
                {
                    _occupiedHighlightController.Initialize(_currentStaffData.StaffTypeID);
                }

                if (forTray)
                {
                    // Runs after the key above, so tray slots end up with the tray-prefixed key.
                    _occupiedHighlightController.Initialize(Constants.HIGHLIGHT_TRAY + _currentStaffData.StaffTypeID);
                }
            }
        }
        else
        {
            setState(SlotState.Available);
        }
    }

    public void initLocked()
    {
        setState(SlotState.Locked);
    }

    /// <summary>
    /// Occupied leaves _busy alone so showBusyStatus decides it. Locked also disables the button.
    /// </summary>
    private void setState(SlotState state)
    {
        _state = state;
        switch (_state)
        {
            case SlotState.Occupied:
                _occupied.SetActive(true);
                _available.SetActive(false);
                _locked.SetActive(false);
                _contextualMenu.SetActive(false);
                break;
            case SlotState.Available:
                _occupied.SetActive(false);
                _available.SetActive(true);
                _locked.SetActive(false);
                _busy.SetActive(false);

                // A non-interactable available slot shows the no-collision container in place of
                // the normal available view.
                if (!_slotButton.interactable)
                {
                    _availableNoCollisionContainer.SetActive(true);
                    _available.SetActive(false);
                }
                break;
            case SlotState.Locked:
                _occupied.SetActive(false);
                _available.SetActive(false);
                _locked.SetActive(true);
                _busy.SetActive(false);

                _slotButton.interactable = false;
                break;
        }

        // Runs after every state change, so the deactivations it applies take precedence over the
        // SetActive calls above.
        OverrideButtonsConfigurationForFTUE();
    }

    /// <summary>
    /// Locked slots only get the click sound. Each handled click also notifies the matching
    /// highlight controller.
    /// </summary>
    public void onClickSlot()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
        switch (_state) {
            case SlotState.Occupied:            // Display Staff more info menu
                onClickOccupiedSlot();
                _occupiedHighlightController.RequestHighlightInteraction();
                break;
            case SlotState.Available:           // Display Staff selection tray
                onClickAvailableSlot();
                _availableHighlightController.RequestHighlightInteraction();
                break;
        }
    }

    private void onClickOccupiedSlot()
    {
        switch (_slotClick)
        {
            case OccupiedSlotClickType.Default:
                _occupiedInfo.onStaffMoreInfoSceneButtonClick();
                break;
            case OccupiedSlotClickType.ContextualMenu:
                showContextualMenu();
                break;
            case OccupiedSlotClickType.SelectOnTray:
                selectStaffOnTray(_currentStaffData);
                break;
            case OccupiedSlotClickType.ResearchDetail:
                // Leaves edit mode first, if it is on, before triggering the indicator action.
                if (_hospitalController.IsInEditMode)
                {
                    _hospitalController.ToggleEditMode();
                }
                BoostIndicatorManager.Instance.CallIndicatorAction();
                break;
        }
    }

    private void onClickAvailableSlot()
    {
        // Opens the tray with this slot's needed category, stat, task filter, specific-staff
        // filter and sort direction, and passes this slot itself.
        _hospitalController.StaffTrayManager.showTray(_staffNeeded, _statNeeded, _filterStaffOnTask, this, filterSpecificStaffEvent, _sortOrderNeededIsDescending);
        if (_selection != null)
        {
            _selection.SetActive(true);
        }
    }

    /// <summary>
    /// Forwards the staff to the tray manager together with this slot's number.
    /// </summary>
    public void selectStaffOnTray(ProfileStaffData staffData)
    {
        _hospitalController.StaffTrayManager.onStaffSelected(_slotNumber, staffData);
    }

    private void showContextualMenu()
    {
        // Opening the menu stops the edit layout animation with false; hideContextualMenu starts
        // it again with true.
        _contextualMenu.SetActive(true);
        if (_editLogic != null)
        {
            _editLogic.ExecuteLayoutAnimation(false);
        }
    }

    public void hideContextualMenu()
    {
        _contextualMenu.SetActive(false);
        if (_editLogic != null)
        {
            _editLogic.ExecuteLayoutAnimation(true);
        }
    }

    public void displayStaffMoreInfoScene()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
        hideContextualMenu();
        // Needs an occupied slot, because it reads _currentStaffData.StaffID. The menu is closed
        // before the scene loads.
        StartCoroutine(LoadStaffInfoScene(_currentStaffData.StaffID));
    }

    private IEnumerator LoadStaffInfoScene(int staffId)
    {
        StaffMoreInfoSceneModel model = new StaffMoreInfoSceneModel();
        model.staffId = staffId;
        model.hospitalController = _hospitalController;

        yield return StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StaffInfoScene, model, false, false, false));
    }

    public void selectStaffForSlot(ProfileStaffData staffData)
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false,AudioEventsType.None, false);
        // The state changes and the card is filled before the event fires, so listeners see the
        // slot already updated.
        _currentStaffData = staffData;
        setState(SlotState.Occupied);

        if (DataManager.Instance.StaffConfigurationDataMap.TryGetValue(_currentStaffData.StaffTypeID, out StaffDataEntriesData staffConfig))
        {
            _occupiedInfo.SetStaffInfo(_currentStaffData.StaffID, staffConfig, true);
            _currentStaffConfigData = staffConfig;
        }

        if (staffSelectedEvent != null)
        {
            staffSelectedEvent(_slotNumber, staffData);
        }
    }

    public void removeStaffFromSlot()
    {
        // Both references are cleared before the state change, and the event fires with null staff
        // to mark the removal.
        _currentStaffData = null;
        _currentStaffConfigData = null;
        setState(SlotState.Available);

        if (staffSelectedEvent != null)
        {
            staffSelectedEvent(_slotNumber, null);
        }
    }

    /// <summary>
    /// Only occupied slots have an energy display to refresh.
    /// </summary>
    public void updateSlot()
    {
        if (_state == SlotState.Occupied)
        {
            _occupiedInfo.SetEnergyInfo(false);
        }
    }

    /// <summary>
    /// Does not call setState, so the no-collision container appears only on the next change to
    /// Available.
    /// </summary>
    public void deactiveCollision()
    {
        _slotButton.interactable = false;
        hideContextualMenu();
    }

    public StaffInfoCard GetStaffInfoCard()
    {
        return _occupiedInfo;
    }

    /// <summary>
    /// Hides the selection frame and, in department editing, restarts the layout animation.
    /// </summary>
    public void removeSelection() {
        if (_selection != null) {
            _selection.SetActive(false);
            if (_editLogic != null) {
                _editLogic.ExecuteLayoutAnimation(true);
            }
        }
    }

    /// <summary>
    /// Each entry gets TryToDeactivate after every state change.
    /// </summary>
    [SerializeField] private StaffSlotElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;
    private void OverrideButtonsConfigurationForFTUE()
    {
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

    /// <summary>
    /// Passed unchanged to the staff tray when an available slot is clicked.
    /// </summary>
    private bool _filterStaffOnTask;
    /// <summary>
    /// Busy means in use per UsedStaffManager or assigned to any department. It needs an occupied
    /// slot.
    /// </summary>
    public bool IsStaffBusy()
    {
        return UsedStaffManager.Instance.IsBusy(_currentStaffData.StaffID) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(_currentStaffData.StaffID);
    }

    /// <summary>
    /// A busy staff member makes the slot non-clickable and switches off both highlights.
    /// </summary>
    public void showBusyStatus() {
        var busy = IsStaffBusy();
        _busy.SetActive(busy);
        _slotButton.interactable = !busy;
        
        _occupiedHighlightController.ToggleHighlight(!busy);
        _availableHighlightController.ToggleHighlight(!busy);
    }

    public void showStat(TrainingItemTypes statType)
    {
        // Max acts as "no stat" and hides the badge. Any other value shows that stat's icon and
        // the occupying staff's level in it, so the slot must be occupied.
        if (statType == TrainingItemTypes.Max)
        {
            _statObject.SetActive(false);
        }
        else
        {
            _statObject.SetActive(true);
            _statImage.sprite = _statIcons[(int)statType];
            _statLevel.text = _currentStaffData.getCurrentLevelForTrainingStat(statType).ToString();

        }
    }
}
