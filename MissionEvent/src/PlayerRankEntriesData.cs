/*
 * Holds one player rank entry: an int rankid, an int ranklevelrequirement, and three strings for a
 * name key and two asset paths. Unity serializes these fields, and the properties expose them
 * unchanged.
 */
using UnityEngine;

[System.Serializable]
public class PlayerRankEntriesData {

	/// <summary>
	/// rankid is a plain int, and nothing here checks it for uniqueness across entries.
	/// </summary>
	[SerializeField]
	private int rankid;
 	/// <summary>
 	/// No range check; a new instance holds 0.
 	/// </summary>
 	[SerializeField]
	private int ranklevelrequirement;
 	[SerializeField]
	private string ranknamekey;
 	[SerializeField]
	private string rankassetpath;
 	[SerializeField]
	private string rankbigassetpath;

  public int Rankid {
    get { return rankid; }
    set { rankid = value; }
  }
  public int Ranklevelrequirement {
    get { return ranklevelrequirement; }
    set { ranklevelrequirement = value; }
  }
  public string Ranknamekey {
    get { return ranknamekey; }
    set { ranknamekey = value; }
  }
  public string Rankassetpath {
    get { return rankassetpath; }
    set { rankassetpath = value; }
  }
  public string Rankbigassetpath {
    get { return rankbigassetpath; }
    set { rankbigassetpath = value; }
  }
}
