/*
 * Unity asset keeping PlayerLevelEntriesData rows and two hidden name strings. OnEnable ensures
 * dataArray is never null afterward, giving readers at worst an empty array to iterate.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerLevelEntries : ScriptableObject
{
    public PlayerLevelEntriesData[] dataArray;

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
            dataArray = new PlayerLevelEntriesData[0];
        }
    }
}
