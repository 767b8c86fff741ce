/*
 * Holds one patient generator entry: an id, an int maxlevel, and four arrays of ints and floats.
 * All are serialized by Unity and exposed unchanged.
 */
using UnityEngine;

[System.Serializable]
public class PatientGeneratorEntriesData {

	[SerializeField]
	private string entryid;
 	[SerializeField]
	private int maxlevel;
	/// <summary>
	/// The four arrays start empty, and nothing here ties their lengths to maxlevel or to each
	/// other. Indexing one of them by a level value can go out of range unless the reader checks
	/// its length first.
	/// </summary>
	[SerializeField]
	private int[] staffslots = new int[0];
	/// <summary>
	/// These float arrays keep fractional seconds; the int arrays hold whole counts only.
	/// </summary>
	[SerializeField]
	private float[] patientlapsesecs = new float[0];
	[SerializeField]
	private int[] patientcapacity = new int[0];
	[SerializeField]
	private float[] upgradedelayssecs = new float[0];

  public string Entryid {
    get { return entryid; }
    set { entryid = value; }
  }
  public int Maxlevel {
    get { return maxlevel; }
    set { maxlevel = value; }
  }
  public int[] Staffslots {
    get { return staffslots; }
    set { staffslots = value; }
  }
  public float[] Patientlapsesecs {
    get { return patientlapsesecs; }
    set { patientlapsesecs = value; }
  }
  public int[] Patientcapacity {
    get { return patientcapacity; }
    set { patientcapacity = value; }
  }
  public float[] Upgradedelayssecs {
    get { return upgradedelayssecs; }
    set { upgradedelayssecs = value; }
  }
}
