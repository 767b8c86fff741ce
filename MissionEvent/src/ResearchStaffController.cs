/*
 * Fills up to three staff selection cards for a research node, using the category and stat
 * requirements held by the canvas logic, and hides cards beyond the number of required categories.
 * When staff may be changed, saved staff who are now on a mission or in a department are cleared
 * to -1. When staff may not be changed, saved staff are shown as unavailable, and a dormant node
 * with no staff in a slot is moved back to InList, that slot is cleared and the profile is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchStaffController : BaseStaffController {

    public void Init(ResearchDetailsMainCanvasLogic canvasLogic, ResearchNodeStatus status, HospitalMainViewController hospitalController, System.Action onStaffUpdateButtonLogic, ProfileResearchNodeData researchData, bool canChangeStaff) {
        // The count of the category list sets the active slot count, and with more than three
        // entries only the first three get cards.
        _staffCategoryNeeded = canvasLogic.StaffCategoryNeeded;
        _staffStatNeeded = canvasLogic.StaffStatNeeded;

        _activeSlots = _staffCategoryNeeded.Count;
        // _staffIds refers to the same collection as researchData.staffIds, so the -1 resets below
        // also change the profile data.
        _staffIds = researchData.staffIds;

        for(int i = 0; i < 3; i++) {
            if(i < _activeSlots) {
                bool staffItemAvailable = true;
                ProfileStaffData slotStaffData = null;
                if(canChangeStaff) {
                    // A negative id marks an empty slot, which leaves slotStaffData null and the
                    // card available.
                    if(researchData.staffIds[i] >= 0) {
                        int staffId = researchData.staffIds[i];
                        ProfileDepartmentData staffDepartment = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffId);
                        //we have to check if the staffIds is still available.
                        if(!MissionManager.isStaffAssigned(staffId) && staffDepartment == null) {
                            slotStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
                        } else {   //the staff is assigned we just reset it and set to empty.
                            researchData.staffIds[i] = -1;
                        }
                    }
                } else {
                    slotStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(researchData.staffIds[i]);
                    if(slotStaffData == null && status != null) {
                        if(status.researchNodeState == ResearchNodeStates.Dormant) {
                            GameLog.LogError("Research node is in list but is in dormant state, fix the state");
                            status.UpdateNodeState(ResearchNodeStates.InList);
                            researchData.staffIds[i] = -1;
                            staffItemAvailable = true;
                            Singleton<ProfileManager>.Instance.SaveProfile(true);
                        }
                    } else {
                        staffItemAvailable = false;
                    }
                }

                // _staffCardsCreated must already hold three cards.
                _staffCardsCreated[i].gameObject.SetActive(true);
                _staffCardsCreated[i].initForSelection(i, _staffCategoryNeeded[i], _staffStatNeeded[i], staffItemAvailable, slotStaffData, hospitalController, filterSpecificStaff, false, onStaffSelected);
            } else {
                _staffCardsCreated[i].gameObject.SetActive(false);
            }

            // The callback is stored for onStaffSelected and is also invoked on each of the three
            // loop passes.
            onStaffStatsChange = onStaffUpdateButtonLogic;
            if(onStaffStatsChange != null) {
                onStaffStatsChange();
            }
        }
    }

    public override void onStaffSelected(int slot, ProfileStaffData staffData) {
        // The base selection handling runs first, then the stored callback refreshes the lead
        // stats.
        base.onStaffSelected(slot, staffData);

        // Update the LeadStats card on the main menu research popup
        if(onStaffStatsChange != null) {
            onStaffStatsChange();
        }
    }
}
