/*
 * ScriptableObject asset holding an array of AchievementEntriesData rows plus two hidden name
 * strings; OnEnable replaces a null array with an empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementEntries : ScriptableObject
{
    public AchievementEntriesData[] dataArray;

    #region Metadata text
    [HideInInspector]
    [SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector]
    [SerializeField]
    public string WorksheetName = string.Empty;
    #endregion

    void OnEnable()
    {
        if (dataArray == null)
        {
            dataArray = new AchievementEntriesData[0];
        }
    }
}
