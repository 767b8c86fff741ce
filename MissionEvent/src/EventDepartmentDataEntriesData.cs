/*
 * Defines a per-event department row and the ScriptableObject asset that lists such rows in
 * dataArray. Rows are plain serializable objects whose private fields Unity stores by name, and
 * their properties pass values through with no checks. The asset's OnEnable makes sure dataArray
 * is not null before other code reads it.
 */
using UnityEngine;

[System.Serializable]
public class EventDepartmentDataEntriesData
{
	[SerializeField]
	string eventid;

	[SerializeField]
	string id;

	/// <summary>
	/// Stored as short, so values must fit -32768 to 32767. Assigning a larger int needs an
	/// explicit cast, which wraps: (short)40000 becomes -25536.
	/// </summary>
	[SerializeField]
	short evonumber;

	/// <summary>
	/// Also a short, with the same range and the same wrapping on a cast from int.
	/// </summary>
	[SerializeField]
	short missionstonextevo;

	[SerializeField]
	float releasetime;

	[SerializeField]
	string namelocalizedkey;

	[SerializeField]
	string assetname;

	[SerializeField]
	string assetbundlename;

	[SerializeField]
	int buildingdelay;

	[SerializeField]
	string staffpopulationassetname;

	[SerializeField]
	string staffpopulationassetbundlename;

	public string Eventid { get { return eventid; } set { eventid = value; } }
	public string Id { get { return id; } set { id = value; } }
	public short Evonumber { get { return evonumber; } set { evonumber = value; } }
	public short Missionstonextevo { get { return missionstonextevo; } set { missionstonextevo = value; } }
	public float Releasetime { get { return releasetime; } set { releasetime = value; } }
	public string Namelocalizedkey { get { return namelocalizedkey; } set { namelocalizedkey = value; } }
	public string Assetname { get { return assetname; } set { assetname = value; } }
	public string Assetbundlename { get { return assetbundlename; } set { assetbundlename = value; } }
	public int Buildingdelay { get { return buildingdelay; } set { buildingdelay = value; } }
	public string Staffpopulationassetname { get { return staffpopulationassetname; } set { staffpopulationassetname = value; } }
	public string Staffpopulationassetbundlename { get { return staffpopulationassetbundlename; } set { staffpopulationassetbundlename = value; } }
}

[System.Serializable]
public class EventDepartmentDataEntries : ScriptableObject
{
	public EventDepartmentDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// A null dataArray, as when the asset has no stored rows, becomes a zero-length array, so
		// lookups find nothing instead of throwing.
		if (dataArray == null) {
			dataArray = new EventDepartmentDataEntriesData[0];
		}
	}
}
