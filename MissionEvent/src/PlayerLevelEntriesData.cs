/*
 * Holds one player level entry: an int level, an int reputation requirement, two reward string
 * arrays and a refillstaff flag. All are serialized by Unity and exposed through pass-through
 * properties.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLevelEntriesData {

	[SerializeField]
	private int level;
 	[SerializeField]
	private int levelreputationrequirement;
	/// <summary>
	/// rewardtypes and rewards are separate string arrays, and nothing enforces a matching length,
	/// so a reader pairing them by index must check both.
	/// </summary>
	[SerializeField]
	private string[] rewardtypes = new string[0];
	[SerializeField]
	private string[] rewards = new string[0];
 	/// <summary>
 	/// Defaults to false on a new instance.
 	/// </summary>
 	[SerializeField]
	private bool refillstaff;

  public int Level {
    get { return level; }
    set { level = value; }
  }
  public int Levelreputationrequirement {
    get { return levelreputationrequirement; }
    set { levelreputationrequirement = value; }
  }
  public string[] Rewardtypes {
    get { return rewardtypes; }
    set { rewardtypes = value; }
  }
  public string[] Rewards {
    get { return rewards; }
    set { rewards = value; }
  }
  public bool Refillstaff {
    get { return refillstaff; }
    set { refillstaff = value; }
  }
}
