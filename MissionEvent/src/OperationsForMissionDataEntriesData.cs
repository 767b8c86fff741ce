/*
 * Holds one mission entry: an id, a description and six string arrays. Each array starts empty,
 * and all fields are exposed through pass-through properties so Unity can serialize them.
 */
using UnityEngine;

[System.Serializable]
public class OperationsForMissionDataEntriesData {

	[SerializeField]
	private string missionentryid;
 	[SerializeField]
	private string description;
	[SerializeField]
	private string[] briefdescription = new string[0];
	/// <summary>
	/// Holds id strings only; this class does not resolve them to other entries.
	/// </summary>
	[SerializeField]
	private string[] opentriesid = new string[0];
	/// <summary>
	/// The four unlockedcontent arrays are separate, and nothing here keeps their lengths equal.
	/// Code that reads index i from one of them and expects the same index in another must check
	/// each array's length itself.
	/// </summary>
	[SerializeField]
	private string[] unlockedcontentimgpath = new string[0];
	[SerializeField]
	private string[] unlockedcontentimgbundle = new string[0];
	[SerializeField]
	private string[] unlockedcontentdesckey = new string[0];
	/// <summary>
	/// Type values are stored as plain strings, not an enum, so a misspelled value is kept as is.
	/// </summary>
	[SerializeField]
	private string[] unlockedcontenttype = new string[0];

  public string Missionentryid {
    get { return missionentryid; }
    set { missionentryid = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public string[] Briefdescription {
    get { return briefdescription; }
    set { briefdescription = value; }
  }
  public string[] Opentriesid {
    get { return opentriesid; }
    set { opentriesid = value; }
  }
  public string[] Unlockedcontentimgpath {
    get { return unlockedcontentimgpath; }
    set { unlockedcontentimgpath = value; }
  }
  public string[] Unlockedcontentimgbundle {
    get { return unlockedcontentimgbundle; }
    set { unlockedcontentimgbundle = value; }
  }
  public string[] Unlockedcontentdesckey {
    get { return unlockedcontentdesckey; }
    set { unlockedcontentdesckey = value; }
  }
  public string[] Unlockedcontenttype {
    get { return unlockedcontenttype; }
    set { unlockedcontenttype = value; }
  }
}
