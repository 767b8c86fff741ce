/*
 * Describes one narrative entry: an id, a string array of screen text, and values of five enum
 * types (NarrativeCharacters, NarrativeCharacterMood, NarrativeBackgoundType,
 * NarrativeSceneDirection and AudioEventsType). The fields are Unity-serializable, and the
 * properties expose them unchanged.
 */
using UnityEngine;

[System.Serializable]
public class NarrativeDataEntriesData {

	[SerializeField]
	private string entryid;
	/// <summary>
	/// Starts as an empty array so a new instance can be iterated without a null check. The setter
	/// can still store null, and the getter returns the same array object, so changing its elements
	/// changes this entry.
	/// </summary>
	[SerializeField]
	private string[] screentext = new string[0];
 	/// <summary>
 	/// Each enum field below starts at its zero value on a new instance.
 	/// </summary>
 	[SerializeField]
	private NarrativeCharacters narrativecharacters;
 	[SerializeField]
	private NarrativeCharacterMood narrativecharactermood;
 	[SerializeField]
	private NarrativeBackgoundType narrativebackgoundtype;
 	[SerializeField]
	private NarrativeSceneDirection narrativescenedirection;
 	[SerializeField]
	private AudioEventsType audioeventstype;

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public string[] Screentext {
    get { return screentext; }
    set { screentext = value; }
  }
  public NarrativeCharacters NARRATIVECHARACTERS {
    get { return narrativecharacters; }
    set { narrativecharacters = value; }
  }
  public NarrativeCharacterMood NARRATIVECHARACTERMOOD {
    get { return narrativecharactermood; }
    set { narrativecharactermood = value; }
  }
  public NarrativeBackgoundType NARRATIVEBACKGOUNDTYPE {
    get { return narrativebackgoundtype; }
    set { narrativebackgoundtype = value; }
  }
  public NarrativeSceneDirection NARRATIVESCENEDIRECTION {
    get { return narrativescenedirection; }
    set { narrativescenedirection = value; }
  }
  public AudioEventsType AUDIOEVENTSTYPE {
    get { return audioeventstype; }
    set { audioeventstype = value; }
  }
}
