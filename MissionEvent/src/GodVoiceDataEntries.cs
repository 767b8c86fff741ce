/*
 * Unity asset holding a GodVoiceDataEntriesData row array plus hidden sheet and worksheet names;
 * OnEnable replaces a null array with an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GodVoiceDataEntries : ScriptableObject {
 public GodVoiceDataEntriesData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new GodVoiceDataEntriesData[0] ;
    }
  }

}
