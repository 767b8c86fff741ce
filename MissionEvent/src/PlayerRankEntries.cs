/*
 * Holds PlayerRankEntriesData rows in a Unity asset with two inspector-hidden names. When enabled,
 * a null array is replaced by an empty one, so loops need no guard.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerRankEntries : ScriptableObject
{
    public PlayerRankEntriesData[] dataArray;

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
            dataArray = new PlayerRankEntriesData[0];
        }
    }
}
