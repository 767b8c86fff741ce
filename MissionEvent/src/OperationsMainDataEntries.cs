/*
 * Unity asset carrying OperationsMainDataEntriesData rows and two hidden name fields. OnEnable
 * guarantees dataArray is at least an empty array, so readers can loop without checking for null.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OperationsMainDataEntries : ScriptableObject
{
    public OperationsMainDataEntriesData[] dataArray;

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
            dataArray = new OperationsMainDataEntriesData[0];
        }
    }
}
