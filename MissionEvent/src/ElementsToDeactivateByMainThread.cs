/*
 * Hides a set of GameObjects and makes a set of Buttons non-interactable, but only when a gate
 * passes. The gate is a named mission that is active in either the mission manager or the passive
 * mission manager. When no mission ID is set, the profile's main narrative thread must equal a
 * configured number instead. Subclasses can add one more condition through the virtual check.
 * Nothing here turns elements back on.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ElementsToDeactivateByMainThread
{
    public int mainThreadToDeactivateOn;
    public GameObject[] elementsToDeactivate;
    public Button[] buttonsToDisable;
    [Tooltip("EntryID of the mission (active or passive) that must be active to deactivate the elements. If empty, the mainThread value will be checked instead.")]
    public string missionIDToDeactivatetOn = string.Empty;

    public void TryToDeactivate()
    {
        // All three managers and the profile data are needed by the checks below, so missing ones
        // are logged and the call does nothing.
        if(MissionManager.Instance == null || PassiveMissionManager.Instance == null || ProfileManager.Instance == null || ProfileManager.Instance.LocalProfileData == null)
        {
            GameLog.LogError("Unable to try to deactivate elements by main thread because MissionManager or PassiveMissionManager or ProfileManager is null");
            GameLog.LogError("MissionManager: " + (MissionManager.Instance != null) + ", PassiveMissionManager: " + (PassiveMissionManager.Instance != null) + ", ProfileManager: " + (ProfileManager.Instance != null));
            return;
        }

        // A non-empty mission ID replaces the thread check entirely, so mainThreadToDeactivateOn
        // is ignored whenever an ID is set.
        if(!string.IsNullOrEmpty(missionIDToDeactivatetOn))
        {
            if(!MissionManager.Instance.isMissionActive(missionIDToDeactivatetOn) && !PassiveMissionManager.Instance.isMissionActive(missionIDToDeactivatetOn))
            {
                return;
            }
        }
        else if (ProfileManager.Instance != null && ProfileManager.Instance.LocalProfileData.MainNarrativeThread != mainThreadToDeactivateOn)
        {
            return;
        }

        // The container hook runs only after the mission or thread gate has passed.
        if(!checkForContainerSpecificConditions())
        {
            return;
        }

        if (elementsToDeactivate != null)
        {
            for (int i = 0, lenght = elementsToDeactivate.Length; i < lenght; ++i)
            {
                // Null slots in the array are skipped rather than stopping the loop.
                if (elementsToDeactivate[i] != null)
                    elementsToDeactivate[i].SetActive(false);
            }
        }

        if (buttonsToDisable != null)
        {
            for (int i = 0, lenght = buttonsToDisable.Length; i < lenght; ++i)
            {
                if (buttonsToDisable[i] != null)
                    buttonsToDisable[i].interactable = false;
            }
        }
    }

    /// <summary>
    /// The base class adds no extra condition.
    /// </summary>
    protected virtual bool checkForContainerSpecificConditions()
    {
        return true;
    }
}
