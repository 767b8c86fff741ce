/*
 * Fills a mission's staff slots with cards and keeps the mission's summed Skill and Empathy boosts
 * up to date. init receives the required category and stat for each slot, shows one card per
 * category and hides the rest, and checks or loads the stored staff ids depending on whether staff
 * may be changed. It shares the mission's staffIds array rather than copying it, so clearing a
 * slot here writes straight into the mission data. Selections come back through onStaffSelected,
 * which recomputes the totals and invokes the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionStaffController : BaseStaffController
{
    ProfileMissionDataBase _missionData;
    HospitalMainViewController _hospitalController;

    /// <summary>
    /// Reads the per-slot category and stat requirements from the mission's entry button.
    /// </summary>
    public void init(MissionEntryButtonBase button, ProfileMissionDataBase missionData, PassiveMissionStatus status, HospitalMainViewController hospitalController,
                     Action onStaffUpdateButtonLogic, bool canChangeStaff)
    {
        init(button.StaffCategoryNeeded, button.StaffStatNeeded, missionData, status, hospitalController, onStaffUpdateButtonLogic, canChangeStaff);
    }

    public void init(List<StaffCategory>       staffCategoryNeeded, List<TrainingItemTypes> staffStatNeeded,
                     ProfileMissionDataBase    missionData,         PassiveMissionStatus   status,
                     HospitalMainViewController hospitalController, Action onStaffUpdateButtonLogic, bool canChangeStaff)
    {
        _missionData        = missionData;
        _hospitalController = hospitalController;

        _staffCategoryNeeded = staffCategoryNeeded;
        _staffStatNeeded     = staffStatNeeded;
        // The number of active slots is the category count; _staffStatNeeded is indexed with the
        // same i, so it must be at least as long, and neither list may be longer than
        // c_staffSlots.
        _activeSlots         = _staffCategoryNeeded.Count;
        _staffIds            = missionData.staffIds;

        for (int i = 0; i < ProfileMissionDataBase.c_staffSlots; i++)
        {
            if (i < _activeSlots)
            {
                bool                  displayAddButton = true;
                ProfileStaffData staffData         = null;

                // When staff may be changed, a stored id is kept only if that staff member is on
                // no mission and in no department; otherwise the slot is cleared to -1. The add
                // button is shown in both cases.
                if (canChangeStaff)
                {
                    // A negative id marks an empty slot.
                    if (missionData.staffIds[i] >= 0)
                    {
                        ProfileDepartmentData departmentData = Singleton <ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(missionData.staffIds[i]);

                        if (!MissionManager.isStaffAssigned(missionData.staffIds[i]) && departmentData == null)
                        {
                            staffData = Singleton <ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID (missionData.staffIds[i]);
                        }
                        else
                        {
                            missionData.staffIds[i] = -1;
                        }
                    }
                }
                else
                {
                    // When staff is locked, the stored staff member is loaded as is. The add
                    // button stays only when no staff member is found and a status is given. With
                    // no status, or with a staff member found, it is hidden.
                    staffData = Singleton <ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID (missionData.staffIds [i]);

                    if (staffData == null && status != null)
                    {
                        // A locked mission whose slot is empty while its state is Dormant is
                        // repaired: the state is set to InList, the slot is cleared, and the
                        // profile is saved.
                        if (status.passiveMissionState == PassiveMissionStates.Dormant)
                        {
                            GameLog.LogError ("Passive mission in list but is in dormant state, fix the state");
                            status.passiveMissionState = PassiveMissionStates.InList;

                            missionData.staffIds [i] = -1;
                            displayAddButton         = true;

                            Singleton <ProfileManager>.Instance.LocalProfileData.changePassiveMissionState (status.id, status);
                            Singleton <ProfileManager>.Instance.SaveProfile(true);
                        }
                    }
                    else {
                        displayAddButton = false;
                    }
                }

                _staffCardsCreated [i].gameObject.SetActive(true);

                // filterSpecificStaff and onStaffSelected are passed as the card's filter and
                // selection callbacks.
                _staffCardsCreated[i].initForSelection(i, _staffCategoryNeeded[i], _staffStatNeeded[i], displayAddButton, staffData, _hospitalController,
                                                       filterSpecificStaff                   , false,
                                                       onStaffSelected                       ,  StaffSlotController.OccupiedSlotClickType.ContextualMenu, false, true, false);
            }
            else
            {
                _staffCardsCreated[i].gameObject.SetActive(false);
            }

            // The callback is assigned and the totals are recomputed on every pass. The last pass
            // runs after every slot is resolved, so the final totals match the cleaned array.
            onStaffStatsChange = onStaffUpdateButtonLogic;
                
            setStaffStatsBonuses ();
        }
    }

    public override void onStaffSelected(int slot, ProfileStaffData staffData)
    {
        base.onStaffSelected(slot, staffData);

        setStaffStatsBonuses ();
    }

    /// <summary>
    /// Sums the current-level boosts over the whole staffIds array, including slots past the active
    /// count. For example, Skill boosts of 0.1 and 0.2 store 0.3 in totalStaffSkillBonusFactor. If
    /// the array is null, nothing is stored and the callback is not invoked.
    /// </summary>
    public void setStaffStatsBonuses()
    {
        if (_missionData.staffIds != null)
        {
            float totalSkill   = 0f;
            float totalEmpathy = 0f;

            for (int i = 0; i < _missionData.staffIds.Length; i++)
            {
                int staffId = _missionData.staffIds [i];

                // Cleared slots (-1) add nothing to either total.
                if (staffId >= 0)
                {
                    ProfileStaffData staffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);

                    totalSkill   += staffData.getTrainingStatBoostForCurrentLevel(TrainingItemTypes.Skill);
                    totalEmpathy += staffData.getTrainingStatBoostForCurrentLevel(TrainingItemTypes.Empathy);
                }
            }

            _missionData.totalStaffSkillBonusFactor   = totalSkill;
            _missionData.totalEmpathySkillBonusFactor = totalEmpathy;

            if (onStaffStatsChange != null)
            {
                onStaffStatsChange();
            }
        }
    }
}
