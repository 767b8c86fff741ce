/*
 * Shows a set of GameObjects when a named mission is active in either mission manager or, without
 * an ID, when the profile's main narrative thread matches. A subclass check can still block
 * showing them. Highlights configured for thread 0 are also hidden again once the profile's thread
 * differs.
 */
using UnityEngine;

[System.Serializable]
public class ElementsToHighlightByMainThread
{
    public int mainThreadToHighlightOn;
    public GameObject[] elementsToHighlight;
    [Tooltip("EntryID of the mission (active or passive) that must be active to show the highlight. If empty, the mainThread value will be checked instead.")]
    public string missionIDToHighlightOn = string.Empty;

    public void TryToHighlight()
    {
        if (!string.IsNullOrEmpty(missionIDToHighlightOn))
        {
            if (!MissionManager.Instance.isMissionActive(missionIDToHighlightOn) && !PassiveMissionManager.Instance.isMissionActive(missionIDToHighlightOn))
            {
                return;
            }
        }
        else if (ProfileManager.Instance != null && ProfileManager.Instance.LocalProfileData.MainNarrativeThread != mainThreadToHighlightOn)
        {
            // With a configured thread of 0 and a profile at thread 2, the highlights are hidden.
            // With a configured thread of 3 and a profile at thread 2, they are left as they are.
            if (mainThreadToHighlightOn == 0)
            {
                ToggleHighlights(false);
            }

            return;
        }

        if (!checkForContainerSpecificConditions())
        {
            return;
        }

        ToggleHighlights(true);
    }

    /// <summary>
    /// Sets every non-null element to the given active state.
    /// </summary>
    void ToggleHighlights(bool value)
    {
        if (elementsToHighlight != null)
        {
            for (int i = 0, lenght = elementsToHighlight.Length; i < lenght; ++i)
            {
                if (elementsToHighlight[i] != null)
                    elementsToHighlight[i].SetActive(value);
            }
        }
    }

    protected virtual bool checkForContainerSpecificConditions()
    {
        return true;
    }
}
