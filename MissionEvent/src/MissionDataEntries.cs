/*
 * Unity asset holding a MissionDataEntriesData row array plus hidden sheet and worksheet names;
 * OnEnable replaces a null array with an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MissionDataEntries : ScriptableObject {
 public MissionDataEntriesData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new MissionDataEntriesData[0] ;
    }
  }

}
