/*
 * Unity asset storing PopupOfferConsumableEntriesData rows and two hidden name strings. OnEnable
 * swaps a null array for an empty one, so callers can iterate it without checking for null.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PopupOfferConsumableEntries : ScriptableObject
{
    public PopupOfferConsumableEntriesData[] dataArray;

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
            dataArray = new PopupOfferConsumableEntriesData[0];
        }
    }
}
