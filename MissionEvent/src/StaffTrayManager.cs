using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Pull-out tray of the player's staff. One slot per owned staff member is created once and then
/// reused. _staffOwnedSlots finds a slot by staff id, and _staffOwnedSlotsSorted holds the same
/// controllers in display order, so every new slot must go into both.
/// </summary>
public class StaffTrayManager : MonoBehaviour {    
    [SerializeField] private Object _staffSlotPrefab;
    [SerializeField] private Object _staffSlotEmptyPrefab;
    [SerializeField] private int _minMainThreadToShowEmptySlot;
    // Needs to be 0 to 1
    [SerializeField] private float _safeAreaMinThreshold = 0.3f;
    // Needs to be 0 to 1
    [SerializeField] private float _safeAreaMaxThreshold = 0.9f;
    [SerializeField] private RectTransform _contentAnchor;
    [SerializeField] private ScrollRect _contentScrollrect;
    [SerializeField] private GameObject _loadingContentObj;

    [Header("Staff Category Data")]
    [SerializeField] private Text _staffCategoryLabel;
    [SerializeField] private Image _staffCategoryIcon;
    [Tooltip("The icons needs to be in the same order as the StaffCategory enum.")]
    [SerializeField] private Sprite[] _iconPerStaffCategory;

    // To check if was already init
    private bool _isInitialized;
    // To manage data from the slots owned by the player
    private Dictionary<int, StaffSlotController> _staffOwnedSlots = new Dictionary<int, StaffSlotController>();
    // To help sort the data properly
    private List<StaffSlotController> _staffOwnedSlotsSorted = new List<StaffSlotController>();
    // To control the ordering info and the scene around it
    private HospitalMainViewController _sceneController;
    // To be able to get the position of the slot to center the camera
    private Camera _mainSceneCamera;
    // To be able to keep track of the last category selected
    private StaffCategory _currentCategoryOnTray = StaffCategory.NONE;
    // To handle the sort order on the tray opening
    private bool _descendingSortOrderOnTray = true;
    // To keep track of the caller of the tray initialization
    private StaffSlotController _staffSlotTrayCaller;
    // This should only be created when needed
    private GameObject _staffEmptySlot;
    // Control the elapsed time since the last energy update
    private float _updateEnergyInfoElapsedTime;
    // Range of time that the energy info needs to be updated
    private const float _updateEnergyInfoCycle = 3.0f;
    // To be able to retrieve a specific one like the one that were from the hospital or time carousel
    private StaffSlotController.FilterSpecificStaffEventHandler _extraFilter;

    // To init the tray data
    public IEnumerator init(HospitalMainViewController controller) {
        // A second call returns at once. The first pass loads every category with busy staff
        // hidden, then hides the tray.
        if (_isInitialized == true) {
            yield break;
        }
        _sceneController = controller;
        _mainSceneCamera = _sceneController.mainCameraForScene;
        yield return StartCoroutine(initializeAllStaff(StaffCategory.NONE, TrainingItemTypes.Max, true));
        initializeStaffSlotEmpty();
        // Just hide it on init
        hideTray();
        _isInitialized = true;
    }

    // Go through all the profile data stuff to initialize the staff slot
    private IEnumerator initializeAllStaff(StaffCategory categoryToFilterBy, TrainingItemTypes statNeeded, bool filterSkipStaffOnTask) {
        _loadingContentObj.SetActive(true);
        ProfileStaffData staffProfileData = null;
        StaffDataEntriesData staffData = null;
        var previousTotalStaff = _staffOwnedSlots.Count;
        foreach (KeyValuePair<string, StaffDataEntriesData> staff in Singleton<DataManager>.Instance.StaffConfigurationDataMap) {
            staffData = staff.Value;
            staffProfileData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(staff.Key);
            if (staffProfileData != null) {
                initializeStaffSlot(staffProfileData.StaffID, staffData, staffProfileData, statNeeded);
            }
        }
        // For the ones that were already on there we need to put them in order
        sortStaff();
        // waint a frame for the layout system to work out widths/positions of the new objects for the carousel
        yield return new WaitForEndOfFrame();

        // wait for all needed images to load before continuing
        if (previousTotalStaff != _staffOwnedSlots.Count) {
            // Runs only when new slots were created. The whole pass repeats until every card
            // reports its image loaded, yielding one frame each time an unloaded card is met, so
            // the loading object stays up until then.
            var allImagesLoaded = false;
            int totalStaff = _staffOwnedSlotsSorted.Count;
            while (!allImagesLoaded) {
                allImagesLoaded = true;
                for (int i=0; i<totalStaff; i++) {
                    if (!_staffOwnedSlotsSorted[i].GetStaffInfoCard().Loader.ImageIsLoaded) {
                        allImagesLoaded = false;
                        yield return null;
                    }
                }
            }
        }

        // Stored so refreshTray can filter again with the same category later.
        _currentCategoryOnTray = categoryToFilterBy;
        // Before we refresh any new stuff we need to filter by the category requested
        filterByCategory(categoryToFilterBy, filterSkipStaffOnTask);
        _loadingContentObj.SetActive(false);
    }

    // Responsible to create or refresh a singular staff slot for the player
    private void initializeStaffSlot(int staffId, StaffDataEntriesData staffData, ProfileStaffData staffProfileData, TrainingItemTypes statNeeded) {
        StaffSlotController staffSlotController = null;
        // An existing slot is only refreshed here, not re-parented or re-sorted; sorting happens
        // once after the whole pass. The lookup uses StaffID from the profile while the insert
        // uses staffId, so callers pass the same value for both.
        if (_staffOwnedSlots.TryGetValue(staffProfileData.StaffID, out staffSlotController)) {
            staffSlotController.GetStaffInfoCard().SetEnergyInfo(false);
            // Just update the stat icon we are going to use
            staffSlotController.showStat(statNeeded);
            staffSlotController.showBusyStatus();
            return;
        } else {
            GameObject staffSlotObj = Instantiate(_staffSlotPrefab) as GameObject;
            staffSlotObj.transform.SetParent(_contentAnchor);
            staffSlotObj.transform.localPosition = new Vector3(staffSlotObj.transform.position.x, staffSlotObj.transform.position.y, staffSlotObj.transform.position.z);
            // The scale is reset to one after parenting so the slot keeps its prefab size under
            // the content anchor.
            staffSlotObj.transform.localScale = Vector3.one;
            // The slot takes this tray's layer so it is drawn by the same camera as the rest of
            // the tray.
            Constants.changeLayersRecursively(staffSlotObj.transform, gameObject.layer);
            staffSlotController = staffSlotObj.GetComponentInChildren<StaffSlotController>();
            staffSlotController.initForSelection(staffId, staffData.STAFFCATEGORY, TrainingItemTypes.Max, true, staffProfileData, _sceneController, null, false, null, StaffSlotController.OccupiedSlotClickType.SelectOnTray, false, true, true);

            // Just update the stat icon we are going to use
            staffSlotController.showStat(statNeeded);            
            staffSlotController.showBusyStatus();
            _staffOwnedSlots.Add(staffId, staffSlotController);
            _staffOwnedSlotsSorted.Add(staffSlotController);
        }
    }

    // Responsible to create or refresh the singular staff slot for additional 
    private void initializeStaffSlotEmpty() {
        // When the player already has every available staff member, the empty slot is never made,
        // _staffEmptySlot stays null and showEmptySlotOnTray does nothing.
        if (Singleton<ProfileManager>.Instance.LocalProfileData.HasAllAvailableStaff()) {
            return;
        }
        // Built after the first staff slots. Since applySorting gives the staff slots sibling
        // indexes 0 to n-1, this slot sits after them.
        _staffEmptySlot = Instantiate(_staffSlotEmptyPrefab) as GameObject;
        _staffEmptySlot.transform.SetParent(_contentAnchor);
        _staffEmptySlot.transform.localPosition = new Vector3(_staffEmptySlot.transform.position.x, _staffEmptySlot.transform.position.y, _staffEmptySlot.transform.position.z);
        _staffEmptySlot.transform.localScale = Vector3.one;
        Constants.changeLayersRecursively(_staffEmptySlot.transform, gameObject.layer);
        _staffEmptySlot.GetComponent<StaffSlotEmptyController>().init(_sceneController);
    }

    // To make the tray visible
    public void showTray(StaffCategory requiredCategory, TrainingItemTypes _statNeeded, bool skipStaffOnTask, StaffSlotController staffSlotTrayCaller, StaffSlotController.FilterSpecificStaffEventHandler filterSpecificEvent, bool descendingStaffSortOnTray) {
        // Need to setup the staff category label and icon 
        SetStaffCategoryInfo(requiredCategory);
        showEmptySlotOnTray();


        // The object must be active before the StartCoroutine call below, since Unity will not
        // start a coroutine on an inactive object.
        gameObject.SetActive(true);
        // Always need to update the latest slot seeking for be filled up
        _staffSlotTrayCaller = staffSlotTrayCaller;
        _extraFilter = filterSpecificEvent;
        _descendingSortOrderOnTray = descendingStaffSortOnTray;
        StartCoroutine(initializeAllStaff(requiredCategory, _statNeeded, skipStaffOnTask));

        // On edit mode we want to focus on the caller slot
        if (_sceneController.IsInEditMode) {
            // Input stays off until hideTray turns it back on. In edit mode the caller slot must
            // be set.
            Singleton<InputManager>.Instance.DeactivateInput(true);
            Vector3 slotPosition = _staffSlotTrayCaller.transform.position;
            if (isSlotOutsideSafeArea(slotPosition)) {
                _sceneController.MoveToSlotInEditMode(slotPosition);
            }
        }
    }

    private void showEmptySlotOnTray() {
        // Only do this if we do have the slot created
        if (_staffEmptySlot == null) {
            return;
        }
        // If we have met the min thread number and dont have all the staff seeking for the recruitment then we try to show the empty slot
        if (Singleton<ProfileManager>.Instance != null && Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread >= _minMainThreadToShowEmptySlot && 
            !Singleton<ProfileManager>.Instance.LocalProfileData.HasAllAvailableStaff()) {
            _staffEmptySlot.SetActive(true);
        } else {
            _staffEmptySlot.SetActive(false);
        }
    }

    // To setup the staff category label and icon for that category
    private void SetStaffCategoryInfo(StaffCategory requiredCategory) {
        if (_staffCategoryLabel != null) {
            _staffCategoryLabel.text = I2.Loc.ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(requiredCategory));
        }
        if (_staffCategoryIcon != null) {
            // Indexed by the enum's integer value, so the array needs an entry for every category
            // passed in, including NONE when refreshTray runs before any showTray.
            _staffCategoryIcon.sprite = _iconPerStaffCategory[(int)requiredCategory];
        }
    }

    // To hide the tray
    public void hideTray() {
        if (_staffSlotTrayCaller != null) {
            // The selection is cleared on the caller before the reference to it is dropped below.
            _staffSlotTrayCaller.removeSelection();
        }
        if (gameObject != null) {
            gameObject.SetActive(false);
        }
        // Make sure to go back to the start point of the scroll
        if (_contentScrollrect != null) {
            _contentScrollrect.horizontalNormalizedPosition = 0f;
        }

        // Reset the time info
        _updateEnergyInfoElapsedTime = 0;

        if (_staffSlotTrayCaller != null) {
            _staffSlotTrayCaller = null;
        }

        // Make sure to close the input on edit mode as well
        if (_sceneController != null && _sceneController.IsInEditMode) {
            Singleton<InputManager>.Instance.ActivateInput();
        }
    }

    private bool isSlotOutsideSafeArea(Vector3 slotPosition) {
        // The screen point is divided by the camera's pixel size to give 0 to 1, and only the
        // height is checked. At 1920 pixels, a slot at y = 480 gives 0.25, below 0.3, so the
        // camera moves to it.
        Vector2 pos = _mainSceneCamera.WorldToScreenPoint(slotPosition);
        pos.x = pos.x / _mainSceneCamera.pixelWidth;
        pos.y = pos.y / _mainSceneCamera.pixelHeight;
        if (pos.y < _safeAreaMinThreshold || pos.y > _safeAreaMaxThreshold) {
            // We are outside the safe area
            return true;
        }
        return false;
    }

    #region UI Methods

    // To refresh the tray with the last parameter given
    public void refreshTray() {
        // Need to setup the staff category label and icon 
        SetStaffCategoryInfo(_currentCategoryOnTray);
        // Busy staff are always hidden here, whatever skip flag showTray was given, and the list
        // is not reloaded or re-sorted.
        filterByCategory(_currentCategoryOnTray, true);
    }

    #endregion

    public void Update() {
        if (_isInitialized == false) {
            return;
        }
        // Unity also reports the Android back button as this key.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            hideTray();
            return;
        }
        // Update runs only while the tray is active, so the energy refresh counts only the time
        // the tray is open.
        _updateEnergyInfoElapsedTime = _updateEnergyInfoElapsedTime + Time.deltaTime;
        if (_updateEnergyInfoElapsedTime >= _updateEnergyInfoCycle) {
            // This request an update for the energy info
            checkForEnergyInfoUpdate();
            _updateEnergyInfoElapsedTime = 0f;
        }
    }

    // To update the energy bar for the staff on the tray
    public void checkForEnergyInfoUpdate() {
        // This will do an update only if the most recent energy is not up to date
        _sceneController.StaffEnergyRegenerator.doUpdateStaffEnergy();

        bool reSortNeeded = false;
        int total = _staffOwnedSlotsSorted.Count;
        // Every card is updated even once a re-sort is known to be needed, so no energy bar is
        // left stale.
        for (int e = 0; e < total; e++) {
            var isFull = _staffOwnedSlotsSorted[e].GetStaffInfoCard().SetEnergyInfo(false);
            // We do need to only sort when the energy was filled up to full
            if (isFull && reSortNeeded == false) {
                reSortNeeded = true;
            }
        }
        if (reSortNeeded) {
            sortStaff();
        }
    }

    // Just sort out the staff stuff
    public void sortStaff() {
        onSortByEnergy();
    }

    private void onSortByEnergy() {
        // The direction comes from the flag given to showTray. List.Sort is not stable, so staff
        // with equal energy may swap places between sorts.
        _staffOwnedSlotsSorted.Sort(delegate (StaffSlotController x, StaffSlotController y){ 
            return StaffSorterLogic.energySorting(x, y, _descendingSortOrderOnTray);
        });
        applySorting();
    }

    // To order each slot based on the number on the list
    private void applySorting() {
        int sortIndex = 0;
        int totalSlots = _staffOwnedSlotsSorted.Count;
        for(int w = 0; w < totalSlots; w++) {
            // Sibling order sets the on-screen order. The rebuild below moves the slots in this
            // frame instead of waiting for the next layout pass.
            _staffOwnedSlotsSorted[w].transform.SetSiblingIndex(sortIndex);
            sortIndex = sortIndex + 1;
        }

        // Need to update the UI
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentAnchor);
    }

    // To filter the owned staff slots being shown
    private void filterByCategory(StaffCategory categoryRequired, bool skipStaffOnTask) {
        bool isRequired = false;
        int totalSlots = _staffOwnedSlotsSorted.Count;
        int staffId = -1;
        for (int i = 0; i < totalSlots; i++) {
            staffId = _staffOwnedSlotsSorted[i].CurrentStaffData.StaffID;
            // This needs to be the same category if not it will be rejected
            if (categoryRequired == _staffOwnedSlotsSorted[i].CurrentStaffConfigData.STAFFCATEGORY || 
                categoryRequired == StaffCategory.NONE) {
                // A member counts as busy when on a task or assigned to any department, and either
                // one hides them when skipStaffOnTask is set.
                bool isBusy = (UsedStaffManager.Instance.IsBusy(staffId) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staffId));
                // After this lets see if we need to filter by if it is busy or not
                if (skipStaffOnTask && isBusy == true) {
                    // This is busy so we need to hide it if that was the request
                    isRequired = false;
                } else {
                    // Its just not busy so we can show it at anytime
                    isRequired = true;
                }
            } else {
                // Wrong category
                isRequired = false;
            }
            // After the category and busy checks we need to run any specific filter if that was required on the first place
            if (isRequired && _extraFilter != null && _extraFilter(staffId)) {
                // Extra filter met so we reject based on it if met
                isRequired = false;
            }
            _staffOwnedSlotsSorted[i].gameObject.SetActive(isRequired);
        }
    }

    /// <summary>
    /// The choice goes to the caller before hideTray, because hideTray drops the caller reference.
    /// The tray must have been opened through showTray first.
    /// </summary>
    public void onStaffSelected(int slot, ProfileStaffData staffData) {
        // Make sure to setup the value for the slot tray
        _staffSlotTrayCaller.selectStaffForSlot(staffData);
        // Also we need to hide the tray as well
        hideTray();
    }

    public void onClickOutsideTray() {
        hideTray();
    }
}
