/*
 * Unity asset that stores an array of StaffDataEntriesData rows and two hidden sheet-name strings;
 * OnEnable replaces a null array with an empty one.
 */
using UnityEngine;

[System.Serializable]
public class StaffDataEntries : ScriptableObject {
    public StaffDataEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StaffDataEntriesData[0];
        }
    }
}
