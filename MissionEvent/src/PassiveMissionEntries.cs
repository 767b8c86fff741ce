/*
 * Unity asset holding PassiveMissionEntriesData rows and two hidden name strings. OnEnable turns a
 * null array into an empty one, so callers can loop over it directly.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PassiveMissionEntries : ScriptableObject
{
    public PassiveMissionEntriesData[] dataArray;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string SheetName = string.Empty;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string WorksheetName = string.Empty;

    private void OnEnable()
    {
        if (dataArray == null)
        {
            dataArray = new PassiveMissionEntriesData[0];
        }
    }
}
