/*
 * Stores game boost rows as a Unity asset. The GameBoostsDataEntries container keeps an array of
 * GameBoostsDataEntriesData, and each row is a set of private serialized fields behind plain
 * get/set properties. Unity serializes the private fields, not the properties, so renaming a field
 * drops the values already saved under its old name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameBoostsDataEntries : ScriptableObject {
 public GameBoostsDataEntriesData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  /// <summary>
  /// Unity calls OnEnable when the asset is loaded or created; a null array becomes an empty one,
  /// so callers can loop over dataArray without a null check.
  /// </summary>
  void OnEnable() {
    if(dataArray == null) {
      dataArray = new GameBoostsDataEntriesData[0] ;
    }
  }

}

[System.Serializable]
public class GameBoostsDataEntriesData {
    [SerializeField]
    private string entryid;
    public string Entryid { 
      get {return entryid;} 
      set {entryid=value;} 
    } 

    [SerializeField]
    private string name;
    public string Name { 
      get {return name;} 
      set {name=value;} 
    } 

    [SerializeField]
    private string desc;
    public string Desc { 
      get {return desc;} 
      set {desc=value;} 
    } 

    /// <summary>
    /// Unity stores an enum field as its underlying integer, so reordering GameBoostType members
    /// shifts what saved rows read back.
    /// </summary>
    [SerializeField]
    private GameBoostType gameboosttype;
    public GameBoostType GAMEBOOSTTYPE { 
      get {return gameboosttype;} 
      set {gameboosttype=value;} 
    } 

    [SerializeField]
    private float timespan;
    public float Timespan { 
      get {return timespan;} 
      set {timespan=value;} 
    } 

    [SerializeField]
    private float effectmultiplier;
    public float Effectmultiplier { 
      get {return effectmultiplier;} 
      set {effectmultiplier=value;} 
    } 

    [SerializeField]
    private int boosttier;
    public int Boosttier { 
      get {return boosttier;} 
      set {boosttier=value;} 
    } 
}
