/*
 * Defines a condition row and the ScriptableObject asset that holds a list of them in dataArray.
 * Unity serializes each row's private fields through their SerializeField attributes. Readers
 * index dataArray and read each row through properties that store and return values and array
 * references unchanged.
 */
using UnityEngine;

[System.Serializable]
public class EventConditionDataEntriesData
{
	[SerializeField]
	string entryid;

	[SerializeField]
	int mainnarrativethread;

	[SerializeField]
	int containerepisode;

	/// <summary>
	/// Array fields default to empty arrays, so a new row yields zero-length arrays rather than
	/// null. Renaming any serialized field makes Unity drop its stored value from existing assets,
	/// because Unity matches fields by name.
	/// </summary>
	[SerializeField]
	string[] conditionfamily = new string[0];

	[SerializeField]
	string[] conditionid = new string[0];

	[SerializeField]
	string[] conditiondirection = new string[0];

	[SerializeField]
	int[] conditionamount = new int[0];

	[SerializeField]
	string[] missionidssucceed = new string[0];

	[SerializeField]
	string[] missionidsinprogress = new string[0];

	public string Entryid { get { return entryid; } set { entryid = value; } }
	public string[] Conditionfamily { get { return conditionfamily; } set { conditionfamily = value; } }
	public string[] Conditionid { get { return conditionid; } set { conditionid = value; } }
	public string[] Conditiondirection { get { return conditiondirection; } set { conditiondirection = value; } }
	public int[] Conditionamount { get { return conditionamount; } set { conditionamount = value; } }
	public string[] Missionidssucceed { get { return missionidssucceed; } set { missionidssucceed = value; } }
	public string[] Missionidsinprogress { get { return missionidsinprogress; } set { missionidsinprogress = value; } }
	public int Mainnarrativethread { get { return mainnarrativethread; } set { mainnarrativethread = value; } }
	public int Containerepisode { get { return containerepisode; } set { containerepisode = value; } }
}

[System.Serializable]
public class EventConditionDataEntries : ScriptableObject
{
	public EventConditionDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// OnEnable runs when the asset is created or loaded. Replacing a null dataArray with an
		// empty one lets callers loop over it, getting zero iterations, without a null check.
		if (dataArray == null) {
			dataArray = new EventConditionDataEntriesData[0];
		}
	}
}
