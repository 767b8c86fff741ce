/*
 * Holds one passive mission entry: text fields, department and player-level requirements, a float
 * time, reward and staff-requirement arrays, start and end narrative arrays, and several ids and
 * flags. All fields are private and serialized by Unity. The public properties pass values through
 * without checks, so no requirement stored here is enforced by this class. Every array starts
 * empty on a new instance.
 */
using UnityEngine;

[System.Serializable]
public class PassiveMissionEntriesData {

	[SerializeField]
	private string entryid;
 	[SerializeField]
	private string title;
 	[SerializeField]
	private string description;
 	[SerializeField]
	private string claimdescription;
 	/// <summary>
 	/// A DepartmentType enum value that starts at the enum's zero value until it is loaded or set.
 	/// </summary>
 	[SerializeField]
	private DepartmentType departmenttype;
 	/// <summary>
 	/// An int with no lower or upper bound enforced here, the same as playerlevelrequired below.
 	/// </summary>
 	[SerializeField]
	private int mindepartmentlevel;
 	/// <summary>
 	/// A float, unlike the int time field in the main operation entry, so fractional values are
 	/// kept.
 	/// </summary>
 	[SerializeField]
	private float time;
	/// <summary>
	/// rewardstype and rewardsamount are separate arrays, and the amounts are stored as strings. A
	/// reader that pairs them by index must check that both lengths match and parse each amount
	/// itself; a non-numeric string is stored as is.
	/// </summary>
	[SerializeField]
	private string[] rewardstype = new string[0];
	[SerializeField]
	private string[] rewardsamount = new string[0];
	/// <summary>
	/// staff, staffenergyrequired, staffskillrequired and staffskilllevelrequired are four
	/// independent arrays of mixed types, and nothing here keeps their lengths equal. For example,
	/// two staff entries with one energy value leave index 1 without an energy requirement.
	/// </summary>
	[SerializeField]
	private string[] staff = new string[0];
	[SerializeField]
	private int[] staffenergyrequired = new int[0];
	[SerializeField]
	private string[] staffskillrequired = new string[0];
	[SerializeField]
	private int[] staffskilllevelrequired = new int[0];
	/// <summary>
	/// startnarrative and endnarrative are string arrays whose ids this class does not resolve or
	/// check.
	/// </summary>
	[SerializeField]
	private string[] startnarrative = new string[0];
	[SerializeField]
	private string[] endnarrative = new string[0];
 	[SerializeField]
	private string conditionid;
 	[SerializeField]
	private int difficulty;
 	/// <summary>
 	/// Defaults to false on a new instance.
 	/// </summary>
 	[SerializeField]
	private bool ignorecontainer;
 	/// <summary>
 	/// A single id string kept apart from the endnarrative array above; this class sets no rule for
 	/// which of the two a reader uses.
 	/// </summary>
 	[SerializeField]
	private string endnarrativesnippetid;
 	[SerializeField]
	private int playerlevelrequired;
 	[SerializeField]
	private string eventtrackingid;

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public string Title {
    get { return title; }
    set { title = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public string Claimdescription {
    get { return claimdescription; }
    set { claimdescription = value; }
  }
  public DepartmentType DEPARTMENTTYPE {
    get { return departmenttype; }
    set { departmenttype = value; }
  }
  public int Mindepartmentlevel {
    get { return mindepartmentlevel; }
    set { mindepartmentlevel = value; }
  }
  public float Time {
    get { return time; }
    set { time = value; }
  }
  public string[] Rewardstype {
    get { return rewardstype; }
    set { rewardstype = value; }
  }
  public string[] Rewardsamount {
    get { return rewardsamount; }
    set { rewardsamount = value; }
  }
  public string[] Staff {
    get { return staff; }
    set { staff = value; }
  }
  public int[] Staffenergyrequired {
    get { return staffenergyrequired; }
    set { staffenergyrequired = value; }
  }
  public string[] Staffskillrequired {
    get { return staffskillrequired; }
    set { staffskillrequired = value; }
  }
  public int[] Staffskilllevelrequired {
    get { return staffskilllevelrequired; }
    set { staffskilllevelrequired = value; }
  }
  public string[] Startnarrative {
    get { return startnarrative; }
    set { startnarrative = value; }
  }
  public string[] Endnarrative {
    get { return endnarrative; }
    set { endnarrative = value; }
  }
  public string Conditionid {
    get { return conditionid; }
    set { conditionid = value; }
  }
  public int Difficulty {
    get { return difficulty; }
    set { difficulty = value; }
  }
  public bool Ignorecontainer {
    get { return ignorecontainer; }
    set { ignorecontainer = value; }
  }
  public string Endnarrativesnippetid {
    get { return endnarrativesnippetid; }
    set { endnarrativesnippetid = value; }
  }
  public int Playerlevelrequired {
    get { return playerlevelrequired; }
    set { playerlevelrequired = value; }
  }
  public string Eventtrackingid {
    get { return eventtrackingid; }
    set { eventtrackingid = value; }
  }
}
