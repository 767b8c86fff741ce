/*
 * Unity asset storing an array of OperationsForMissionDataEntriesData rows and two
 * inspector-hidden names. OnEnable replaces a missing array with an empty one, so callers can
 * iterate without null checks.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OperationsForMissionDataEntries : ScriptableObject
{
    public OperationsForMissionDataEntriesData[] dataArray;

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
            dataArray = new OperationsForMissionDataEntriesData[0];
        }
    }
}
