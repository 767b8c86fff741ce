/*
 * Copies a list of GodBoxID values set in the inspector and checks them against the GodBoxManager
 * singleton. HasActiveGodBox reports whether any listed box can currently execute, and returns
 * false for an empty list. Both RequestGodBoxDisplay overloads walk the list in order and stop at
 * the first box the manager accepts; the second overload also passes an entry mission string. A
 * display request on an empty list logs an error and does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonGodBoxController : MonoBehaviour {

    [SerializeField] List<GodBoxID> _missionGodBoxes = new List<GodBoxID>();
	
    public bool HasActiveGodBox() {
        if (_missionGodBoxes.Count <= 0)
            return false;
        
        var hasActiveGodBox = false;
        // The loop stops at the first executable box, so the order of the list does not change the
        // result.
        foreach (var godBoxID in _missionGodBoxes)
        {
            if (Singleton<GodBoxManager>.Instance.CanExecuteGodBox(godBoxID))
            {
                hasActiveGodBox = true;
                break;
            }
        }
        return hasActiveGodBox;
    }

    public void RequestGodBoxDisplay() {
        if(_missionGodBoxes.Count <= 0){
            GameLog.LogError("Godbox Element: " + gameObject.name + " requires a mission ID!");
            return;
        }

        // Earlier entries take priority. If the manager accepts none of them, nothing is shown and
        // nothing is logged.
        foreach (var godBoxID in _missionGodBoxes)
        {
            if (Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(godBoxID) == true)
            {
                break;
            }
        }
    }
    public void RequestGodBoxDisplay(string entryMission) {
        if(_missionGodBoxes.Count <= 0){
            GameLog.LogError("Godbox Element: " + gameObject.name + " requires a mission ID!");
            return;
        }

        foreach (var godBoxID in _missionGodBoxes)
        {
            if (Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(godBoxID, entryMission) == true)
            {
                break;
            }
        }
    }
}
