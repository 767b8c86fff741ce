/*
 * Unity asset holding an array of MovieEpisodesDataEntriesData rows and two name strings hidden
 * from the inspector. OnEnable swaps a null array for an empty one, so loops need no null check.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MovieEpisodesDataEntries : ScriptableObject
{
    public MovieEpisodesDataEntriesData[] dataArray;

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
            dataArray = new MovieEpisodesDataEntriesData[0];
        }
    }
}
