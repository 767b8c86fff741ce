/*
 * Holds one opblock entry: an id and description, an asset name and bundle name, an int partime,
 * start and end message ids, two special-message arrays, a qteid string and an int steptoshowqte.
 * The properties read and write the private serialized fields directly.
 */
using UnityEngine;

[System.Serializable]
public class OperationsOpblocksDataEntriesData {

	[SerializeField]
	private string entryid;
 	[SerializeField]
	private string description;
 	[SerializeField]
	private string assetname;
 	[SerializeField]
	private string assetbundlename;
 	/// <summary>
 	/// An int with no range check; a new instance holds 0.
 	/// </summary>
 	[SerializeField]
	private int partime;
 	[SerializeField]
	private string startmessageid;
 	[SerializeField]
	private string endmessageid;
	/// <summary>
	/// specialmessages and specialmessagesdescription start empty and are set independently, so
	/// this class does not guarantee a matching description at each index.
	/// </summary>
	[SerializeField]
	private string[] specialmessages = new string[0];
	[SerializeField]
	private string[] specialmessagesdescription = new string[0];
 	[SerializeField]
	private string qteid;
 	/// <summary>
 	/// An int with no range check. This class does not relate it to qteid, so the value stays set
 	/// even when qteid is null or empty.
 	/// </summary>
 	[SerializeField]
	private int steptoshowqte;

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public string Description {
    get { return description; }
    set { description = value; }
  }
  public string Assetname {
    get { return assetname; }
    set { assetname = value; }
  }
  public string Assetbundlename {
    get { return assetbundlename; }
    set { assetbundlename = value; }
  }
  public int Partime {
    get { return partime; }
    set { partime = value; }
  }
  public string Startmessageid {
    get { return startmessageid; }
    set { startmessageid = value; }
  }
  public string Endmessageid {
    get { return endmessageid; }
    set { endmessageid = value; }
  }
  public string[] Specialmessages {
    get { return specialmessages; }
    set { specialmessages = value; }
  }
  public string[] Specialmessagesdescription {
    get { return specialmessagesdescription; }
    set { specialmessagesdescription = value; }
  }
  public string Qteid {
    get { return qteid; }
    set { qteid = value; }
  }
  public int Steptoshowqte {
    get { return steptoshowqte; }
    set { steptoshowqte = value; }
  }
}
