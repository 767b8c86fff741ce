/*
 * Holds mission season rows in a Unity asset. MissionSeasonsEntries owns the row array plus hidden
 * sheet and worksheet names, and OnEnable replaces a null array with an empty one. Each
 * MissionSeasonsEntriesData row stores an id, a title, an episode number range, a base text string
 * and three image path strings as private serialized fields with get/set properties.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MissionSeasonsEntries : ScriptableObject {
 public MissionSeasonsEntriesData[] dataArray ; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string SheetName = string.Empty; 

  [UnityEngine.HideInInspector]
  [UnityEngine.SerializeField]
  public string WorksheetName = string.Empty;

  void OnEnable() {
    if(dataArray == null) {
      dataArray = new MissionSeasonsEntriesData[0] ;
    }
  }

}

[System.Serializable]
public class MissionSeasonsEntriesData {
    [SerializeField]
    private string entryid;
    public string Entryid { 
      get {return entryid;} 
      set {entryid=value;} 
    } 

    [SerializeField]
    private string title;
    public string Title { 
      get {return title;} 
      set {title=value;} 
    } 

    /// <summary>
    /// The minimum and maximum are stored independently; nothing here checks that the minimum is
    /// not above the maximum.
    /// </summary>
    [SerializeField]
    private int minimumepisodenumber;
    public int Minimumepisodenumber { 
      get {return minimumepisodenumber;} 
      set {minimumepisodenumber=value;} 
    } 

    [SerializeField]
    private int maximumepisodenumber;
    public int Maximumepisodenumber { 
      get {return maximumepisodenumber;} 
      set {maximumepisodenumber=value;} 
    } 

    /// <summary>
    /// Kept as a single string; this class builds no per-episode values from it.
    /// </summary>
    [SerializeField]
    private string episodetitlelocbase;
    public string Episodetitlelocbase { 
      get {return episodetitlelocbase;} 
      set {episodetitlelocbase=value;} 
    } 

    /// <summary>
    /// Image paths are plain strings; this class does not load or check them.
    /// </summary>
    [SerializeField]
    private string imgpathmissionsbanner;
    public string Imgpathmissionsbanner { 
      get {return imgpathmissionsbanner;} 
      set {imgpathmissionsbanner=value;} 
    } 

    [SerializeField]
    private string imgpathmissionsbackground;
    public string Imgpathmissionsbackground { 
      get {return imgpathmissionsbackground;} 
      set {imgpathmissionsbackground=value;} 
    } 

    [SerializeField]
    private string imgpathseasoncompletebanner;
    public string Imgpathseasoncompletebanner { 
      get {return imgpathseasoncompletebanner;} 
      set {imgpathseasoncompletebanner=value;} 
    } 
}
