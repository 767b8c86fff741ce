/*
 * Unity asset holding SurgeryMessageCommonData rows and hidden sheet and worksheet names; OnEnable
 * replaces a null dataArray with a zero-length array.
 */
using UnityEngine;

[System.Serializable]
public class SurgeryMessageCommon : ScriptableObject {
    public SurgeryMessageCommonData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new SurgeryMessageCommonData[0];
        }
    }
}
