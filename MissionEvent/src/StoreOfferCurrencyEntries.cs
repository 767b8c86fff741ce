/*
 * Holds StoreOfferCurrencyEntriesData rows in a serialized Unity asset with hidden sheet and
 * worksheet names; OnEnable swaps a missing array for a zero-length one.
 */
using UnityEngine;

[System.Serializable]
public class StoreOfferCurrencyEntries : ScriptableObject {
    public StoreOfferCurrencyEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StoreOfferCurrencyEntriesData[0];
        }
    }
}
