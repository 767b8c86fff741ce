/*
 * Holds NarrativeDataEntriesData rows in a Unity asset with two hidden name strings. When the
 * asset is enabled, a null array becomes an empty one, so loops need no guard.
 */
using System;
using UnityEngine;

[System.Serializable]
public class NarrativeDataEntries : ScriptableObject
{
    public NarrativeDataEntriesData[] dataArray;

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
            dataArray = new NarrativeDataEntriesData[0];
        }
    }
}
