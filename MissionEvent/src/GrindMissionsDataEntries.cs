/*
 * Holds grind mission rows in a Unity asset. GrindMissionsDataEntries owns the row array and its
 * hidden sheet and worksheet names, and OnEnable replaces a null array with an empty one. Each
 * GrindMissionsDataEntriesData row keeps text fields, an integer difficulty and several string and
 * int arrays, all as private serialized fields behind get/set properties.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GrindMissionsDataEntries : ScriptableObject {
 public GrindMissionsDataEntriesData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new GrindMissionsDataEntriesData[0] ;
    }
  }

}

[System.Serializable]
public class GrindMissionsDataEntriesData {
    [SerializeField]
    private string entryid;
    public string Entryid { 
      get {return entryid;} 
      set {entryid=value;} 
    } 

    [SerializeField]
    private string missiontitle;
    public string Missiontitle { 
      get {return missiontitle;} 
      set {missiontitle=value;} 
    } 

    [SerializeField]
    private string missiondescription;
    public string Missiondescription { 
      get {return missiondescription;} 
      set {missiondescription=value;} 
    } 

    [SerializeField]
    private string successdescription;
    public string Successdescription { 
      get {return successdescription;} 
      set {successdescription=value;} 
    } 

    [SerializeField]
    private string successtitle;
    public string Successtitle { 
      get {return successtitle;} 
      set {successtitle=value;} 
    } 

    /// <summary>
    /// Every array field starts empty, so a row made with new has zero-length arrays instead of
    /// nulls; a setter can still store null.
    /// </summary>
    [SerializeField]
    private string[] missionrewardtype = new string[0]; 
    public string[] Missionrewardtype { 
      get {return missionrewardtype;} 
      set {missionrewardtype=value;} 
    }  

    /// <summary>
    /// Amounts are kept as strings, so a caller that needs numbers must parse each entry; nothing
    /// here ties this array's length to the reward type array.
    /// </summary>
    [SerializeField]
    private string[] missionrewardamount = new string[0]; 
    public string[] Missionrewardamount { 
      get {return missionrewardamount;} 
      set {missionrewardamount=value;} 
    }  

    [SerializeField]
    private string objectiveid;
    public string Objectiveid { 
      get {return objectiveid;} 
      set {objectiveid=value;} 
    } 

    [SerializeField]
    private int difficulty;
    public int Difficulty { 
      get {return difficulty;} 
      set {difficulty=value;} 
    } 

    /// <summary>
    /// The three operation id arrays are separate fields with independent lengths; this class sets
    /// no link between them.
    /// </summary>
    [SerializeField]
    private string[] operationid1st = new string[0]; 
    public string[] Operationid1st { 
      get {return operationid1st;} 
      set {operationid1st=value;} 
    }  

    [SerializeField]
    private string[] operationid2nd = new string[0]; 
    public string[] Operationid2nd { 
      get {return operationid2nd;} 
      set {operationid2nd=value;} 
    }  

    [SerializeField]
    private string[] operationid3rd = new string[0]; 
    public string[] Operationid3rd { 
      get {return operationid3rd;} 
      set {operationid3rd=value;} 
    }  

    [SerializeField]
    private string[] briefdescription = new string[0]; 
    public string[] Briefdescription { 
      get {return briefdescription;} 
      set {briefdescription=value;} 
    }  

    /// <summary>
    /// Staff and the three staff requirement arrays below are stored side by side, but no code here
    /// checks that their lengths match.
    /// </summary>
    [SerializeField]
    private string[] staff = new string[0]; 
    public string[] Staff { 
      get {return staff;} 
      set {staff=value;} 
    }  

    /// <summary>
    /// The getter returns the stored array itself, not a copy, so writing into it changes the row.
    /// </summary>
    [SerializeField]
    private int[] staffenergyrequired = new int[0]; 
    public int[] Staffenergyrequired { 
      get {return staffenergyrequired;} 
      set {staffenergyrequired=value;} 
    }  

    [SerializeField]
    private string[] staffskillrequired = new string[0]; 
    public string[] Staffskillrequired { 
      get {return staffskillrequired;} 
      set {staffskillrequired=value;} 
    }  

    [SerializeField]
    private int[] staffskilllevelrequired = new int[0]; 
    public int[] Staffskilllevelrequired { 
      get {return staffskilllevelrequired;} 
      set {staffskilllevelrequired=value;} 
    }  

    [SerializeField]
    private string roomidrequire;
    public string Roomidrequire { 
      get {return roomidrequire;} 
      set {roomidrequire=value;} 
    } 
}
