using UnityEngine;
using System;

/// <summary>
/// One scheduled event window.
/// </summary>
[System.Serializable]
public class EventScheduleDataEntriesData
{
	[SerializeField]
	string id;

	/// <summary>
	/// Dates stay raw strings; parse them with an explicit format and culture so results do not
	/// depend on the device locale.
	/// </summary>
	[SerializeField]
	string startdate;

	[SerializeField]
	string enddate;

	[SerializeField]
	string missionidtostart;

	[SerializeField]
	string[] narrativeids = new string[0];

	public string Id { get { return id; } set { id = value; } }
	public string Startdate { get { return startdate; } set { startdate = value; } }
	public string Enddate { get { return enddate; } set { enddate = value; } }
	public string[] Narrativeids { get { return narrativeids; } set { narrativeids = value; } }
	public string Missionidtostart { get { return missionidtostart; } set { missionidtostart = value; } }
}

[System.Serializable]
public class EventScheduleDataEntries : ScriptableObject
{
	/// <summary>
	/// Schedule rows; never null after OnEnable.
	/// </summary>
	public EventScheduleDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Ensures an empty array on load so no rows means nothing is scheduled.
		if (dataArray == null) {
			dataArray = new EventScheduleDataEntriesData[0];
		}
	}
}
