/*
 * Defines the mission row read for each event and the ScriptableObject asset that lists those rows
 * in dataArray. Each row mixes scalar, enum and array fields. Unity serializes the private fields
 * by name, and the properties expose them unchanged, returning the stored array instances
 * themselves, so writes to their elements change the row. The asset's OnEnable makes dataArray
 * non-null, and code that reads rows goes through that array.
 */
using UnityEngine;

[System.Serializable]
public class EventMissionDataEntriesData
{
	[SerializeField]
	string eventid;

	[SerializeField]
	string departmentid;

	[SerializeField]
	float releasetime;

	[SerializeField]
	int orderid;

	[SerializeField]
	string entryid;

	[SerializeField]
	string missiontitle;

	[SerializeField]
	string missiondescription;

	[SerializeField]
	string successsubtitle;

	[SerializeField]
	string successdescription;

	[SerializeField]
	string successtitle;

	/// <summary>
	/// Unity stores enum fields by their underlying integer value. Reordering or inserting members
	/// of ObjectiveFamily, or of the enum types below, changes what existing assets load as.
	/// </summary>
	[SerializeField]
	ObjectiveFamily objectivefamily;

	[SerializeField]
	string objectiveid;

	[SerializeField]
	ObjectiveAmountType objectiveamounttype;

	[SerializeField]
	ObjectiveAmountDirection objectiveamountdirection;

	[SerializeField]
	int objectiveamount;

	[SerializeField]
	string conditionid;

	[SerializeField]
	string missiongraphic;

	[SerializeField]
	int difficulty;

	[SerializeField]
	string eventtrackingid;

	/// <summary>
	/// These start as empty arrays, so a new row reports zero rewards and zero staff rather than
	/// null. Nothing in this class keeps the reward or staff arrays the same length, so code that
	/// pairs them by index must check each length.
	/// </summary>
	[SerializeField]
	string[] missionrewardtype = new string[0];

	/// <summary>
	/// Amounts are stored as strings, not numbers, so any arithmetic needs the reader to parse them
	/// first.
	/// </summary>
	[SerializeField]
	string[] missionrewardamount = new string[0];

	[SerializeField]
	string[] staff = new string[0];

	[SerializeField]
	int[] staffenergyrequired = new int[0];

	[SerializeField]
	string[] staffskillrequired = new string[0];

	[SerializeField]
	int[] staffskilllevelrequired = new int[0];

	public string Eventid { get { return eventid; } set { eventid = value; } }
	public string Departmentid { get { return departmentid; } set { departmentid = value; } }
	public float Releasetime { get { return releasetime; } set { releasetime = value; } }
	public int Orderid { get { return orderid; } set { orderid = value; } }
	public string Entryid { get { return entryid; } set { entryid = value; } }
	public string Missiontitle { get { return missiontitle; } set { missiontitle = value; } }
	public string Missiondescription { get { return missiondescription; } set { missiondescription = value; } }
	public string Successsubtitle { get { return successsubtitle; } set { successsubtitle = value; } }
	public string Successdescription { get { return successdescription; } set { successdescription = value; } }
	public string Successtitle { get { return successtitle; } set { successtitle = value; } }
	public string[] Missionrewardtype { get { return missionrewardtype; } set { missionrewardtype = value; } }
	public string[] Missionrewardamount { get { return missionrewardamount; } set { missionrewardamount = value; } }
	public ObjectiveFamily OBJECTIVEFAMILY { get { return objectivefamily; } set { objectivefamily = value; } }
	public string Objectiveid { get { return objectiveid; } set { objectiveid = value; } }
	public ObjectiveAmountType OBJECTIVEAMOUNTTYPE { get { return objectiveamounttype; } set { objectiveamounttype = value; } }
	public ObjectiveAmountDirection OBJECTIVEAMOUNTDIRECTION { get { return objectiveamountdirection; } set { objectiveamountdirection = value; } }
	public int Objectiveamount { get { return objectiveamount; } set { objectiveamount = value; } }
	public string Conditionid { get { return conditionid; } set { conditionid = value; } }
	public string Missiongraphic { get { return missiongraphic; } set { missiongraphic = value; } }
	public int Difficulty { get { return difficulty; } set { difficulty = value; } }
	public string Eventtrackingid { get { return eventtrackingid; } set { eventtrackingid = value; } }
	/// <summary>
	/// Returns the stored array itself, not a copy. Assigning to an element changes this row for
	/// every holder of the reference.
	/// </summary>
	public string[] Staff { get { return staff; } set { staff = value; } }
	public int[] Staffenergyrequired { get { return staffenergyrequired; } set { staffenergyrequired = value; } }
	public string[] Staffskillrequired { get { return staffskillrequired; } set { staffskillrequired = value; } }
	public int[] Staffskilllevelrequired { get { return staffskilllevelrequired; } set { staffskilllevelrequired = value; } }
}

[System.Serializable]
public class EventMissionDataEntries : ScriptableObject
{
	public EventMissionDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Replacing null with an empty array means a mission asset with no rows yields an empty
		// lookup rather than a NullReferenceException.
		if (dataArray == null) {
			dataArray = new EventMissionDataEntriesData[0];
		}
	}
}
