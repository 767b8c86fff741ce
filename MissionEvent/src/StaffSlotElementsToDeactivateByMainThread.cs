/*
 * Decides whether staff-slot elements apply in the current scene. When applyToEditMode is true,
 * the hospital view must be in edit mode; when it is false, the hospital view must not be in edit
 * mode. When applyToPassiveMission is true, the last controller on screen must be a mission main
 * scene. The deactivate container passes its two flags into this shared check.
 */
using UnityEngine;
using System;

public class StaffSlotElementsByMainThreadConditions
{
    public static bool checkForSpecificConditions(bool applyToEditMode, bool applyToPassiveMission)
    {
        HospitalMainViewController hospitalViewController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
        // A null cast result, meaning another scene type is current, fails here but passes the
        // non-edit-mode check below.
        if (applyToEditMode && (hospitalViewController == null || hospitalViewController.IsInEditMode == false))
        {
            return false;
        }
        if (!applyToEditMode && hospitalViewController != null && hospitalViewController.IsInEditMode == true)
        {
            return false;
        }
        MissionMainSceneController missionMainSceneController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as MissionMainSceneController;
        // With applyToPassiveMission false, the fetched controller has no effect on the result.
        if (applyToPassiveMission && missionMainSceneController == null)
        {
            return false;
        }
        return true;
    }
}

[Serializable]
public class StaffSlotElementsToDeactivateByMainThread : ElementsToDeactivateByMainThread
{
    public bool deactivateInEditMode;
    public bool deactivateInPassiveMission;

    protected override bool checkForContainerSpecificConditions()
    {
        return StaffSlotElementsByMainThreadConditions.checkForSpecificConditions(deactivateInEditMode, deactivateInPassiveMission);
    }
}
