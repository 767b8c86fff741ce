/*
 * Stores one grinding-operation entry: an id, a description, an OperationTypes enum value, an int
 * difficulty and two string arrays that start empty. All of these are exposed unchanged for Unity
 * serialization.
 */
using UnityEngine;

[System.Serializable]
public class OperationsGrindingDataEntriesData {

	[SerializeField]
	private string entryid;
 	[SerializeField]
	private string description;
 	[SerializeField]
	private OperationTypes operationtypes;
 	/// <summary>
 	/// No range is enforced on difficulty, and a new instance holds 0.
 	/// </summary>
 	[SerializeField]
	private int difficulty;
	/// <summary>
	/// Both arrays start empty so they are never null on a fresh instance, though a setter can
	/// still assign null.
	/// </summary>
	[SerializeField]
	private string[] briefdescription = new string[0];
	[SerializeField]
	private string[] opentriesid = new string[0];

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public OperationTypes OPERATIONTYPES {
    get { return operationtypes; }
    set { operationtypes = value; }
  }
  public int Difficulty {
    get { return difficulty; }
    set { difficulty = value; }
  }
  public string[] Briefdescription {
    get { return briefdescription; }
    set { briefdescription = value; }
  }
  public string[] Opentriesid {
    get { return opentriesid; }
    set { opentriesid = value; }
  }
}
