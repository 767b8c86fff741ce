/*
 * Builds three staff slot cards under a grid when the object wakes, then once per second refreshes
 * the first _activeSlots of them. RefreshStaffRequirements pushes each slot's mission requirements
 * into every card: energy, stat and level from parallel arrays, and category from
 * _staffCategoryNeeded. Selected staff IDs are kept per slot in _staffIds, with -1 for an empty
 * slot, and filterSpecificStaff checks an ID against them. Nothing here raises _activeSlots above
 * zero or allocates _staffIds, so these are left to derived classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseStaffController : MonoBehaviour
{
    [SerializeField]
    protected GameObject _staffCardsPrefab;
    [SerializeField]
    protected Transform _grid;

    protected List<StaffSlotController> _staffCardsCreated = new List<StaffSlotController>();
    protected List<StaffCategory> _staffCategoryNeeded = new List<StaffCategory>();
    protected List<TrainingItemTypes> _staffStatNeeded = new List<TrainingItemTypes>();

    protected float _updateTimer;
    protected float _updateTime = 1.0f;
    protected int _activeSlots;
    protected int[] _staffIds;

    protected Action onStaffStatsChange;

    protected virtual void Awake()
    {
        _activeSlots = 0;

        // The card count is fixed at three, whatever the mission needs; unused cards stay in the
        // list.
        for (int i = 0; i < 3; i++)
        {
            GameObject staffCards = Instantiate(_staffCardsPrefab);
            staffCards.transform.SetParent(_grid);
            staffCards.transform.localPosition = new Vector3(staffCards.transform.position.x, staffCards.transform.position.y, staffCards.transform.position.z);
            staffCards.transform.localScale = Vector3.one;

            // Cards take this object's layer so they render and collide with the rest of this
            // panel.
            Constants.changeLayersRecursively(staffCards.transform, gameObject.layer);
            StaffSlotController slot = staffCards.GetComponent<StaffSlotController>();
            _staffCardsCreated.Add(slot);
        }
    }

    protected virtual void Update()
    {
        _updateTimer += Time.deltaTime;

        // The timer resets to zero rather than subtracting, so leftover time is dropped: with 0.3
        // s frames it reaches 1.2, updates, and starts again from 0.
        if (_updateTimer >= _updateTime)
        {
            _updateTimer = 0.0f;
            slotsUpdate();
        }
    }

    public void slotsUpdate()
    {
        for (int i = 0; i < _activeSlots; i++)
        {
            _staffCardsCreated[i].updateSlot();
        }
    }

    public void RefreshStaffRequirements(bool missionInProgress, bool missionFinished, int[] mDataEnergyRequired, string[] mDataStaffStat, int[] mDataStaffStatLevel)
    {
        for (int i = 0; i < _staffCardsCreated.Count; i++)
        {
            StaffSlotController staffCard = _staffCardsCreated[i];

            StaffCategory category = StaffCategory.NONE;

            // A slot with no configured category gets NONE.
            if (_staffCategoryNeeded != null && _staffCategoryNeeded.Count > i)
            {
                category = _staffCategoryNeeded[i];
            }

            int staffEnergyRequired = 0;

            if(i < mDataEnergyRequired.Length)
            {
                staffEnergyRequired = mDataEnergyRequired[i];
            }

            // Max stands for "no stat required"; a missing entry or the string "NONE" leaves it
            // with level 0.
            TrainingItemTypes staffStat = TrainingItemTypes.Max;
            int staffStatRequired = 0;

            if (i < mDataStaffStat.Length && mDataStaffStat[i] != "NONE")
            {
                staffStat = Constants.ParseEnum<TrainingItemTypes>(mDataStaffStat[i]);
                staffStatRequired = mDataStaffStatLevel[i];
            }

            staffCard.CheckMissionRequirements(staffEnergyRequired, staffStat, staffStatRequired, category, missionInProgress, missionFinished);
        }
    }

    public StaffSlotController GetStaffSlotIndex(int index)
    {
        return _staffCardsCreated[index];
    }

    public void deactiveCollisions()
    {
        for (int i = 0; i < _activeSlots; i++)
        {
            _staffCardsCreated[i].deactiveCollision();
        }
    }

    public bool filterSpecificStaff(int staffId)
    {
        // Only as many slots as there are needed categories are searched.
        for (int slot = 0; slot < _staffCategoryNeeded.Count; slot++)
        {
            if (_staffIds[slot] == staffId)
            {
                return true;
            }
            
        }

        return false;
    }

    public virtual void onStaffSelected(int slot, ProfileStaffData staffData)
    {
        if (staffData != null)
        {
            // A null selection clears the slot with -1, which matches no real staff ID in
            // filterSpecificStaff.
            _staffIds[slot] = staffData.StaffID;
        }
        else
        {
            _staffIds[slot] = -1;
        }
    }
}
