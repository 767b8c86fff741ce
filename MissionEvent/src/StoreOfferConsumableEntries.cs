/*
 * Unity asset carrying an array of StoreOfferConsumableEntriesData rows and two hidden name
 * strings; OnEnable guarantees dataArray is never null, only possibly empty.
 */
using UnityEngine;

[System.Serializable]
public class StoreOfferConsumableEntries : ScriptableObject {
    public StoreOfferConsumableEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StoreOfferConsumableEntriesData[0];
        }
    }
}
