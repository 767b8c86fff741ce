using System;
using UnityEngine;

[System.Serializable]
public class GeneralData : ScriptableObject {
 public GeneralDataData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  /// <summary>
  /// Unity calls OnEnable when the asset loads; an unfilled dataArray becomes empty so readers can
  /// iterate it without a null check.
  /// </summary>
  void OnEnable() {
    if(dataArray == null) {
      dataArray = new GeneralDataData[0] ;
    }
  }

}
