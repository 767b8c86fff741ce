/*
 * Unity asset with an array of TutorialDataData rows and hidden sheet names; OnEnable turns a null
 * dataArray into an empty array.
 */
using UnityEngine;

[System.Serializable]
public class TutorialData : ScriptableObject {
    public TutorialDataData[] dataArray;

    [HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    void OnEnable() {
        if(dataArray == null)
        {
            dataArray = new TutorialDataData[0];
        }
    }
}
