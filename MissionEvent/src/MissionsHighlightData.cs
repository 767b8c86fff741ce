/*
 * Holds highlight rows in a Unity asset. MissionsHighlightData owns the row array and hidden sheet
 * and worksheet names, with OnEnable swapping a null array for an empty one. Each row pairs a
 * mission id string with four string arrays.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MissionsHighlightData : ScriptableObject {
 public MissionsHighlightDataData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new MissionsHighlightDataData[0] ;
    }
  }

}

[System.Serializable]
public class MissionsHighlightDataData {
    [SerializeField]
    private string missionid;
    public string Missionid { 
      get {return missionid;} 
      set {missionid=value;} 
    } 

    /// <summary>
    /// Each array starts empty rather than null; the four arrays have independent lengths, and
    /// duplicate mission ids across rows are not rejected here.
    /// </summary>
    [SerializeField]
    private string[] highlightsequence = new string[0]; 
    public string[] Highlightsequence { 
      get {return highlightsequence;} 
      set {highlightsequence=value;} 
    }  

    [SerializeField]
    private string[] specialtarget = new string[0]; 
    public string[] Specialtarget { 
      get {return specialtarget;} 
      set {specialtarget=value;} 
    }  

    [SerializeField]
    private string[] waittarget = new string[0]; 
    public string[] Waittarget { 
      get {return waittarget;} 
      set {waittarget=value;} 
    }  

    [SerializeField]
    private string[] specialhighlightcase = new string[0]; 
    public string[] Specialhighlightcase { 
      get {return specialhighlightcase;} 
      set {specialhighlightcase=value;} 
    }  
}
