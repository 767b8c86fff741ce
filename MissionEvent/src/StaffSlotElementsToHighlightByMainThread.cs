/*
 * Highlight counterpart of the deactivate container, passing its edit-mode and passive-mission
 * flags into the shared staff-slot scene check.
 */
using UnityEngine;
using System;


[Serializable]
public class StaffSlotElementsToHighlightByMainThread : ElementsToHighlightByMainThread
{
    public bool highlightInEditMode;
    public bool highlightInPassiveMission;

    protected override bool checkForContainerSpecificConditions()
    {
        return StaffSlotElementsByMainThreadConditions.checkForSpecificConditions(highlightInEditMode, highlightInPassiveMission);
    }
}
