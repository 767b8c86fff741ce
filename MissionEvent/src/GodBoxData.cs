/*
 * Keeps GodBoxDataData rows in a Unity asset array. Each row pairs a GodBoxID with two string
 * arrays, a path string, an integer location, a text key and a flip flag. OnEnable turns a missing
 * array into an empty one, and the row arrays also start empty, so fresh rows hold no null arrays.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GodBoxData : ScriptableObject {
 public GodBoxDataData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new GodBoxDataData[0] ;
    }
  }

}

[System.Serializable]
public class GodBoxDataData {
    [SerializeField]
    private GodBoxID godboxid;
    public GodBoxID GODBOXID { 
      get {return godboxid;} 
      set {godboxid=value;} 
    } 

    /// <summary>
    /// Starts as an empty array, so a row built with new reads as zero length rather than null.
    /// </summary>
    [SerializeField]
    private string[] missionrequriementid = new string[0]; 
    /// <summary>
    /// The getter returns the stored array itself, not a copy, so editing its elements changes the
    /// row.
    /// </summary>
    public string[] Missionrequriementid { 
      get {return missionrequriementid;} 
      set {missionrequriementid=value;} 
    }  

    [SerializeField]
    private string godboxpath;
    public string Godboxpath { 
      get {return godboxpath;} 
      set {godboxpath=value;} 
    } 

    [SerializeField]
    private int godboxlocation;
    public int Godboxlocation { 
      get {return godboxlocation;} 
      set {godboxlocation=value;} 
    } 

    [SerializeField]
    private string godboxtextkey;
    public string Godboxtextkey { 
      get {return godboxtextkey;} 
      set {godboxtextkey=value;} 
    } 

    [SerializeField]
    private bool isflipped;
    public bool Isflipped { 
      get {return isflipped;} 
      set {isflipped=value;} 
    } 

    [SerializeField]
    private string[] missionstatusrequired = new string[0]; 
    public string[] Missionstatusrequired { 
      get {return missionstatusrequired;} 
      set {missionstatusrequired=value;} 
    }  
}
