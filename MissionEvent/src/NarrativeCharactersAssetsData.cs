/*
 * Pairs one NarrativeCharacters value with a namelocalizedkey string and seven mood asset strings,
 * all in private fields that Unity can serialize. The properties are plain pass-throughs, so the
 * class does no lookup, fallback or validation, and a missing mood asset stays null or empty as
 * loaded.
 */
using UnityEngine;

[System.Serializable]
public class NarrativeCharactersAssetsData {

	/// <summary>
	/// An enum field holds the enum's zero value on a new instance until a loader or setter
	/// overwrites it.
	/// </summary>
	[SerializeField]
	private NarrativeCharacters narrativecharacters;
 	[SerializeField]
	private string namelocalizedkey;
 	/// <summary>
 	/// Each mood has its own field rather than a lookup keyed by mood, so adding a mood means
 	/// adding a field and a property here.
 	/// </summary>
 	[SerializeField]
	private string happymoodasset;
 	[SerializeField]
	private string normalmoodasset;
 	[SerializeField]
	private string sadmoodasset;
 	[SerializeField]
	private string angrymoodasset;
 	[SerializeField]
	private string surprisedmoodasset;
 	[SerializeField]
	private string darkmoodasset;
 	[SerializeField]
	private string depressedmoodasset;

  public NarrativeCharacters NARRATIVECHARACTERS {
    get { return narrativecharacters; }
    set { narrativecharacters = value; }
  }
  public string Namelocalizedkey {
    get { return namelocalizedkey; }
    set { namelocalizedkey = value; }
  }
  public string Happymoodasset {
    get { return happymoodasset; }
    set { happymoodasset = value; }
  }
  public string Normalmoodasset {
    get { return normalmoodasset; }
    set { normalmoodasset = value; }
  }
  public string Sadmoodasset {
    get { return sadmoodasset; }
    set { sadmoodasset = value; }
  }
  public string Angrymoodasset {
    get { return angrymoodasset; }
    set { angrymoodasset = value; }
  }
  public string Surprisedmoodasset {
    get { return surprisedmoodasset; }
    set { surprisedmoodasset = value; }
  }
  public string Darkmoodasset {
    get { return darkmoodasset; }
    set { darkmoodasset = value; }
  }
  public string Depressedmoodasset {
    get { return depressedmoodasset; }
    set { depressedmoodasset = value; }
  }
}
