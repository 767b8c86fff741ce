/*
 * Stores OperationsOpblocksDataEntriesData rows as a Unity asset alongside two inspector-hidden
 * name strings. If the array is null when the asset is enabled, an empty one takes its place, so
 * iteration needs no guard.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OperationsOpblocksDataEntries : ScriptableObject
{
    public OperationsOpblocksDataEntriesData[] dataArray;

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
            dataArray = new OperationsOpblocksDataEntriesData[0];
        }
    }
}
