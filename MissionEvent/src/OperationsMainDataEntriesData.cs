/*
 * Stores one main-operation entry: an id and description, a difficulty, an operation type string,
 * three string arrays, an int time and four brief fields. Unity serializes the private
 * SerializeField fields, and each property passes its value through untouched.
 */
using UnityEngine;

[System.Serializable]
public class OperationsMainDataEntriesData {

	[SerializeField]
	private string entryid;
 	[SerializeField]
	private string description;
 	[SerializeField]
	private int difficulty;
 	/// <summary>
 	/// Unlike the grinding entry, which stores an OperationTypes enum, this field is a plain
 	/// string, so any conversion to the enum falls to whoever reads it.
 	/// </summary>
 	[SerializeField]
	private string operationtypes;
	[SerializeField]
	private string[] opblocks = new string[0];
	/// <summary>
	/// entercameratype and exitcameratype are independent arrays, and nothing here ties their
	/// lengths to each other or to opblocks.
	/// </summary>
	[SerializeField]
	private string[] entercameratype = new string[0];
	[SerializeField]
	private string[] exitcameratype = new string[0];
 	/// <summary>
 	/// An int, so only whole numbers can be stored here.
 	/// </summary>
 	[SerializeField]
	private int time;
 	[SerializeField]
	private string brieftitle;
 	/// <summary>
 	/// A single string here, whereas the grinding and mission entries keep briefdescription as a
 	/// string array.
 	/// </summary>
 	[SerializeField]
	private string briefdescription;
 	[SerializeField]
	private string briefimagepath;
 	[SerializeField]
	private string briefimageassetbundle;

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public int Difficulty {
    get { return difficulty; }
    set { difficulty = value; }
  }
  public string Operationtypes {
    get { return operationtypes; }
    set { operationtypes = value; }
  }
  public string[] Opblocks {
    get { return opblocks; }
    set { opblocks = value; }
  }
  public string[] Entercameratype {
    get { return entercameratype; }
    set { entercameratype = value; }
  }
  public string[] Exitcameratype {
    get { return exitcameratype; }
    set { exitcameratype = value; }
  }
  public int Time {
    get { return time; }
    set { time = value; }
  }
  public string Brieftitle {
    get { return brieftitle; }
    set { brieftitle = value; }
  }
  public string Briefdescription {
    get { return briefdescription; }
    set { briefdescription = value; }
  }
  public string Briefimagepath {
    get { return briefimagepath; }
    set { briefimagepath = value; }
  }
  public string Briefimageassetbundle {
    get { return briefimageassetbundle; }
    set { briefimageassetbundle = value; }
  }
}
