using UnityEngine;

/// <summary>
/// One narrative beat: who speaks, mood, background, direction, audio cue and the lines shown.
/// </summary>
[System.Serializable]
public class EventNarrativeDataEntriesData
{
	[SerializeField]
	string entryid;

	/// <summary>
	/// These enums serialize by numeric value; changing member order remaps every stored scene.
	/// </summary>
	[SerializeField]
	NarrativeCharacters narrativecharacters;

	[SerializeField]
	NarrativeCharacterMood narrativecharactermood;

	[SerializeField]
	NarrativeBackgoundType narrativebackgoundtype;

	[SerializeField]
	NarrativeSceneDirection narrativescenedirection;

	[SerializeField]
	AudioEventsType audioeventstype;

	/// <summary>
	/// Lines displayed for this beat; empty means no text.
	/// </summary>
	[SerializeField]
	string[] screentext = new string[0];

	public string Entryid { get { return entryid; } set { entryid = value; } }
	public string[] Screentext { get { return screentext; } set { screentext = value; } }
	public NarrativeCharacters NARRATIVECHARACTERS { get { return narrativecharacters; } set { narrativecharacters = value; } }
	public NarrativeCharacterMood NARRATIVECHARACTERMOOD { get { return narrativecharactermood; } set { narrativecharactermood = value; } }
	public NarrativeBackgoundType NARRATIVEBACKGOUNDTYPE { get { return narrativebackgoundtype; } set { narrativebackgoundtype = value; } }
	public NarrativeSceneDirection NARRATIVESCENEDIRECTION { get { return narrativescenedirection; } set { narrativescenedirection = value; } }
	public AudioEventsType AUDIOEVENTSTYPE { get { return audioeventstype; } set { audioeventstype = value; } }
}

[System.Serializable]
public class EventNarrativeDataEntries : ScriptableObject
{
	/// <summary>
	/// Narrative rows; never null after OnEnable.
	/// </summary>
	public EventNarrativeDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Ensures an empty array on load when no rows exist.
		if (dataArray == null) {
			dataArray = new EventNarrativeDataEntriesData[0];
		}
	}
}
