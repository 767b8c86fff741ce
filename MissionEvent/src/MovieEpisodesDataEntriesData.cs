/*
 * Holds one row of movie-episode settings in twelve private fields. Unity's serializer can read
 * and write them because the class is marked Serializable and each field carries SerializeField.
 * Each public property gets or sets its matching field directly, with no checks, conversion or
 * defaults, so whatever a loader or caller assigns, including null strings, is what later readers
 * see.
 */
using UnityEngine;

[System.Serializable]
public class MovieEpisodesDataEntriesData {

	[SerializeField]
	private string movieepisodeid;
 	[SerializeField]
	private string description;
 	[SerializeField]
	private string pathtovideo;
 	/// <summary>
 	/// filenamebase and filenameendsuffix are kept as separate strings, and this class never joins
 	/// them into one name.
 	/// </summary>
 	[SerializeField]
	private string filenamebase;
 	[SerializeField]
	private string filenameendsuffix;
 	/// <summary>
 	/// Stored as a float, so fractional values survive serialization; nothing here rejects negative
 	/// values.
 	/// </summary>
 	[SerializeField]
	private float timeuntilunlockedsecs;
 	[SerializeField]
	private string episodetitlelockey;
 	[SerializeField]
	private string episodepostertitlelockey;
 	[SerializeField]
	private string episodeassetpath;
 	/// <summary>
 	/// Plain int with no range check; a new instance holds 0, like every other unset number field
 	/// here.
 	/// </summary>
 	[SerializeField]
	private int episodepiecesrequiredtounlock;
 	/// <summary>
 	/// A float like timeuntilunlockedsecs, and the class does not relate the two values to each
 	/// other.
 	/// </summary>
 	[SerializeField]
	private float totaldurationseconds;
 	[SerializeField]
	private string episodetitlescenebuttonbgassetname;

  public string Movieepisodeid {
    get { return movieepisodeid; }
    set { movieepisodeid = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public string Pathtovideo {
    get { return pathtovideo; }
    set { pathtovideo = value; }
  }
  public string Filenamebase {
    get { return filenamebase; }
    set { filenamebase = value; }
  }
  public string Filenameendsuffix {
    get { return filenameendsuffix; }
    set { filenameendsuffix = value; }
  }
  public float Timeuntilunlockedsecs {
    get { return timeuntilunlockedsecs; }
    set { timeuntilunlockedsecs = value; }
  }
  public string Episodetitlelockey {
    get { return episodetitlelockey; }
    set { episodetitlelockey = value; }
  }
  public string Episodepostertitlelockey {
    get { return episodepostertitlelockey; }
    set { episodepostertitlelockey = value; }
  }
  public string Episodeassetpath {
    get { return episodeassetpath; }
    set { episodeassetpath = value; }
  }
  public int Episodepiecesrequiredtounlock {
    get { return episodepiecesrequiredtounlock; }
    set { episodepiecesrequiredtounlock = value; }
  }
  public float Totaldurationseconds {
    get { return totaldurationseconds; }
    set { totaldurationseconds = value; }
  }
  public string Episodetitlescenebuttonbgassetname {
    get { return episodetitlescenebuttonbgassetname; }
    set { episodetitlescenebuttonbgassetname = value; }
  }
}
