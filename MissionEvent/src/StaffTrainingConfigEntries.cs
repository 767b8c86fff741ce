/*
 * Serialized asset that keeps StaffTrainingConfigEntriesData rows plus hidden SheetName and
 * WorksheetName strings; when loaded, a null dataArray becomes an empty array.
 */
using UnityEngine;

[System.Serializable]
public class StaffTrainingConfigEntries : ScriptableObject {
    public StaffTrainingConfigEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new StaffTrainingConfigEntriesData[0];
        }
    }
}
