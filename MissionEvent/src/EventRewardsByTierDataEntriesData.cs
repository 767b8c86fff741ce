using UnityEngine;

/// <summary>
/// One reward tier of an event; score is the threshold tied to this tier.
/// </summary>
[System.Serializable]
public class EventRewardsByTierDataEntriesData
{
	[SerializeField]
	string eventid;

	[SerializeField]
	string id;

	[SerializeField]
	int score;

	[SerializeField]
	string titleid;

	[SerializeField]
	string descriptionid;

	/// <summary>
	/// Single reward per tier, with the amount kept as a string that must be parsed before use.
	/// </summary>
	[SerializeField]
	string missionrewardtype;

	[SerializeField]
	string missionrewardamount;

	public string Eventid { get { return eventid; } set { eventid = value; } }
	public string Id { get { return id; } set { id = value; } }
	public int Score { get { return score; } set { score = value; } }
	public string Titleid { get { return titleid; } set { titleid = value; } }
	public string Descriptionid { get { return descriptionid; } set { descriptionid = value; } }
	public string Missionrewardtype { get { return missionrewardtype; } set { missionrewardtype = value; } }
	public string Missionrewardamount { get { return missionrewardamount; } set { missionrewardamount = value; } }
}

[System.Serializable]
public class EventRewardsByTierDataEntries : ScriptableObject
{
	/// <summary>
	/// Tier rows in sheet order; never null after OnEnable.
	/// </summary>
	public EventRewardsByTierDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Ensures an empty array on load so a missing sheet means no tiers.
		if (dataArray == null) {
			dataArray = new EventRewardsByTierDataEntriesData[0];
		}
	}
}
