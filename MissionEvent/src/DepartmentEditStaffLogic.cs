/*
 * Manages three staff slots for a department while it is being edited. Awake builds the slots once
 * and hides the panel, init stores the department context, and initForEditMode shows the panel and
 * fills the slots up to the allowed staff count. Choices made in a slot come back through
 * onStaffSelected, which adds or removes staff in the department and, while the hospital is in
 * edit mode, rebuilds every slot. Break rooms also pass a filter that marks staff at full energy,
 * unless a configured mission is active. Update refreshes the slots once per second while
 * initialized.
 */
using UnityEngine;
using System.Collections.Generic;

public class DepartmentEditStaffLogic : MonoBehaviour 
{
	[SerializeField] GameObject _staffSlotPrefab;
	[SerializeField] Transform[] _slotContainer;
	List<StaffSlotController> _staffSlots = new List<StaffSlotController>();

	int _totalStaffSlots;
	private HospitalMainViewController _hospitalController;
	private ProfileDepartmentData _departmentData;
    private DepartmentObjectLogic _departmentObjectLogic;
	private StaffCategory _staffCategoryNeeded = StaffCategory.NONE;
	private int _maxStaffAvailable;
	/// <summary>
	/// _updateTime is the refresh interval in seconds used by Update; _updateTimer adds up frame
	/// time until it reaches that interval.
	/// </summary>
	float _updateTime = 1;
	float _updateTimer;

	/// <summary>
	/// Mission id read from general data for break rooms only; while that mission is active the
	/// full-energy filter lets every staff member through.
	/// </summary>
	string _missionToIgnoreBreakRoomFilter = string.Empty;

    bool _isInitialized = false;

    [SerializeField] Animator _layoutGroupAnimator;

    public List<StaffSlotController> StaffSlots {
        get { return _staffSlots;}
    }

    public DepartmentObjectLogic DepartmentObjectLogic {
        get { return _departmentObjectLogic;}
    }

	void Awake()
	{
		// The slots are created once here, one per slot container, so _slotContainer needs at
		// least three entries.
		for(int i=0; i<3; i++)
        {
			GameObject instance = Instantiate(_staffSlotPrefab);
			instance.transform.SetParent(_slotContainer[i], false);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localScale = Vector3.one;
			
			Constants.changeLayersRecursively(instance.transform, this.gameObject.layer );
			
			StaffSlotController staffSlot = instance.GetComponent<StaffSlotController>();
			_staffSlots.Add(staffSlot);
			staffSlot.initForDepartmentLayout(this);
		}
		_totalStaffSlots = _staffSlots.Count;
		// The panel starts hidden; initForEditMode shows it.
		this.gameObject.SetActive(false);
	}
	
	public void init(StaffCategory staffCategoryToUse, DepartmentObjectLogic departmentObjectLogic, ProfileDepartmentData departmentData, HospitalMainViewController hospitalController)
	{
		this._hospitalController = hospitalController;
		this._departmentObjectLogic = departmentObjectLogic;
		this._departmentData = departmentData;
		this._staffCategoryNeeded = staffCategoryToUse;

		GeneralDataData generaldataItem;
		// If the general data entry is missing, the mission id keeps its previous value.
		if(_departmentData.Type == DepartmentType.BREAK_ROOM && Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MissionToDisableStaffTrayFilter,out generaldataItem))
			_missionToIgnoreBreakRoomFilter = generaldataItem.Stringvalue;
	}
	
    public void initForEditMode(int maxStaffAvailable)
	{
        // setStaffSlots sets this back to true once every slot is set up, which turns the Update
        // refresh back on.
        _isInitialized = false;
		this._maxStaffAvailable = maxStaffAvailable;
		this.gameObject.SetActive(true);
		setStaffSlots();
        ExecuteLayoutAnimation(true);
    }

    public void ExecuteLayoutAnimation(bool contractAnimation)
    {
        if(_layoutGroupAnimator != null && contractAnimation == true)
        {
            _layoutGroupAnimator.SetBool("Contract", true);
        }
        else if(_layoutGroupAnimator != null && contractAnimation == false)
        {
           _layoutGroupAnimator.SetBool("Contract", false);
        }
    }
	
	void setStaffSlots()
	{
		bool hasFilledStaff = false;
        ProfileStaffData staffData = null;
        // Break rooms pass false and every other type passes true as the last argument to
        // initForSelection.
        bool canPlaceStaffOnNonStaffSlot = !(_departmentData.Type == DepartmentType.BREAK_ROOM);

        for(int i=0; i<3; i++)
        {
            _staffSlots[i].gameObject.SetActive(true);

            if(_departmentData.Type == DepartmentType.RESEARCH_DEPT)
            {
                // Research departments hide the whole slot container past the staff limit, not
                // just the slot itself.
                _staffSlots[i].transform.parent.gameObject.SetActive(i < _maxStaffAvailable);
            }
            
			// With _maxStaffAvailable set to 2, slots 0 and 1 are set up for selection and slot 2
			// is locked.
			if(i < _maxStaffAvailable)
            {
				hasFilledStaff = true;
				// The department's staff list can be shorter than the limit; a missing entry gives
				// an empty slot with null staff.
				if(_departmentData.StaffData.Count > i)
                {
					staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID (_departmentData.StaffData [i]);
				}
                else
                {
					staffData = null;
				}

                StaffSlotController.FilterSpecificStaffEventHandler filterMethod = null;
                if(_departmentData.Type == DepartmentType.BREAK_ROOM)
					filterMethod = filterFullEnergyStaff;

                StaffSlotController.OccupiedSlotClickType occupiedSlotClickType = StaffSlotController.OccupiedSlotClickType.ContextualMenu;

                if(_departmentData.Type == DepartmentType.RESEARCH_DEPT)
				    occupiedSlotClickType = StaffSlotController.OccupiedSlotClickType.ResearchDetail;
				
				_staffSlots[i].initForSelection(i, _staffCategoryNeeded, TrainingItemTypes.Max, hasFilledStaff , staffData, _hospitalController,filterMethod , _departmentData.Type == DepartmentType.BREAK_ROOM, onStaffSelected, occupiedSlotClickType,true,canPlaceStaffOnNonStaffSlot);
			}
            else
            {
				hasFilledStaff = false;
				_staffSlots[i].initLocked();
			}
		}
		_isInitialized = true;
	}

	/// <summary>
	/// Returns true for staff whose current energy is at or above their maximum, and false for
	/// everyone while the configured mission is active.
	/// </summary>
	public bool filterFullEnergyStaff(int staffId)
	{
		if(Singleton<MissionManager>.Instance.isMissionActive(_missionToIgnoreBreakRoomFilter))
			return false;

		ProfileStaffData staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID (staffId);
		if(staffData.EnergyCurrentFloat >= staffData.EnergyMaximumFloat)
			return true;
		return false;
	}

	/// <summary>
	/// Hides every slot and the panel and stops the timed refresh in Update.
	/// </summary>
	public void onDisableEditMode()
	{
		for(int i=0; i<3; i++)
			_staffSlots[i].gameObject.SetActive(false);
		this.gameObject.SetActive(false);
        _isInitialized = false;
	}

	void Update()
	{
		if(!_isInitialized)
			return;
		
		_updateTimer += Time.deltaTime;
		if(_updateTimer >= _updateTime)
		{
			_updateTimer = 0;
			// For example, frames of 0.4, 0.4 and 0.3 seconds bring the timer to 1.1, so the slots
			// refresh and the timer resets to 0; the extra 0.1 is dropped.
			for(int i=0; i<_totalStaffSlots; i++)
				_staffSlots[i].updateSlot();
		}
	}

	/// <summary>
	/// A null staffData means the slot was cleared. The staff id to remove is then read from the
	/// department's list at that slot index, so the slot must match an existing entry.
	/// </summary>
	public void onStaffSelected(int slot, ProfileStaffData staffData)
	{
		if(staffData != null)
			_departmentObjectLogic.AddCharacterToRoom(staffData.StaffID);
		else 
        {
			ProfileStaffData staffDataToRemove = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID (_departmentData.StaffData[slot]);
			_departmentObjectLogic.RemoveStaffToDepartment(staffDataToRemove.StaffID);
		}

		// Rebuilds the slots only in edit mode, so they show the new roster.
		if(_hospitalController.IsInEditMode)
			setStaffSlots();
	}

	/// <summary>
	/// External changes go through the same handling as a selection made in a slot.
	/// </summary>
	public void onExternalStaffChange(int slot, ProfileStaffData staffData)
	{
		onStaffSelected(slot, staffData);
	}
}
