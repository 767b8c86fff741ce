/*
 * Serialized Unity asset for an array of StoreOfferDepartmentsEntriesData rows plus two hidden
 * name strings; OnEnable ensures dataArray is an empty array rather than null.
 */
using UnityEngine;

[System.Serializable]
public class StoreOfferDepartmentsEntries : ScriptableObject {
    public StoreOfferDepartmentsEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StoreOfferDepartmentsEntriesData[0];
        }
    }
}
