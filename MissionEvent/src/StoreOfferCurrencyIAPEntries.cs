/*
 * Unity asset storing StoreOfferCurrencyIAPEntriesData rows and hidden SheetName and WorksheetName
 * values; on enable, a null dataArray is replaced so readers see Length 0 instead.
 */
using UnityEngine;

[System.Serializable]
public class StoreOfferCurrencyIAPEntries : ScriptableObject {
    public StoreOfferCurrencyIAPEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StoreOfferCurrencyIAPEntriesData[0];
        }
    }
}
