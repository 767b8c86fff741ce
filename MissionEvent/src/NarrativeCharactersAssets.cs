/*
 * Unity asset wrapping an array of NarrativeCharactersAssetsData rows and two hidden name strings.
 * OnEnable ensures the array is empty rather than null, so readers can iterate it directly.
 */
using System;
using UnityEngine;

[System.Serializable]
public class NarrativeCharactersAssets : ScriptableObject
{
    public NarrativeCharactersAssetsData[] dataArray;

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
            dataArray = new NarrativeCharactersAssetsData[0];
        }
    }
}
