/*
 * Stores TrainingCardEntriesData rows in a Unity asset with two hidden name strings; when enabled,
 * a null dataArray becomes an empty array.
 */
using UnityEngine;

[System.Serializable]
public class TrainingCardEntries : ScriptableObject {
    public TrainingCardEntriesData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new TrainingCardEntriesData[0];
        }
    }
}
