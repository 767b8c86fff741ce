/*
 * Holds one row of content-unlocker settings as a plain serializable class, so Unity stores its
 * private fields in any asset that embeds it; each property reads or writes its field directly,
 * with no checks.
 */
using UnityEngine;

[System.Serializable]
public class ContentUnlockerEntriesData
{
	[SerializeField]
	string entryid;

	[SerializeField]
	int maxlevel;

	[SerializeField]
	int[] staffslots = new int[0];

	[SerializeField]
	float[] alertgenerationlapsesecs = new float[0];

	[SerializeField]
	float[] missionwaitlapsesecs = new float[0];

	[SerializeField]
	float[] upgradedelayssecs = new float[0];

	public string Entryid { get { return entryid; } set { entryid = value; } }
	public int Maxlevel { get { return maxlevel; } set { maxlevel = value; } }
	public int[] Staffslots { get { return staffslots; } set { staffslots = value; } }
	public float[] Alertgenerationlapsesecs { get { return alertgenerationlapsesecs; } set { alertgenerationlapsesecs = value; } }
	public float[] Missionwaitlapsesecs { get { return missionwaitlapsesecs; } set { missionwaitlapsesecs = value; } }
	public float[] Upgradedelayssecs { get { return upgradedelayssecs; } set { upgradedelayssecs = value; } }
}
