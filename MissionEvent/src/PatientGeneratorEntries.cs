/*
 * Wraps an array of PatientGeneratorEntriesData rows in a Unity asset with two hidden name fields.
 * Enabling the asset replaces a null array with an empty one, so loops need no null check.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PatientGeneratorEntries : ScriptableObject
{
    public PatientGeneratorEntriesData[] dataArray;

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
            dataArray = new PatientGeneratorEntriesData[0];
        }
    }
}
