/*
 * Keeps OperationsGrindingDataEntriesData rows in a serialized array on a Unity asset, with two
 * hidden name strings. On enable, a null array is swapped for an empty one, so loops need no
 * guard.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OperationsGrindingDataEntries : ScriptableObject
{
    public OperationsGrindingDataEntriesData[] dataArray;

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
            dataArray = new OperationsGrindingDataEntriesData[0];
        }
    }
}
