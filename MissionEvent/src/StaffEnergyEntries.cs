/*
 * Unity asset holding StaffEnergyEntriesData rows and hidden sheet and worksheet names; OnEnable
 * turns a null dataArray into a zero-length array so loops are safe.
 */
using UnityEngine;

[System.Serializable]
public class StaffEnergyEntries : ScriptableObject {
    public StaffEnergyEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StaffEnergyEntriesData[0];
        }
    }
}
