using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="EnergyRegeneratorData"/>, used on the inspector.
/// </summary>
[Serializable]
public class EnergyRegeneratorEntriesData 
{
	[SerializeField]
	string		entryid;

	/// <summary>
	/// Nothing here ties maxlevel to the lengths of the arrays below; each may be any length,
	/// including zero.
	/// </summary>
	[SerializeField]
	int			maxlevel;

	[SerializeField]
	int[]		staffslots = new int[0];

	[SerializeField]
	float[]		stafflapsesecs = new float[0];

	[SerializeField]
	float[]		upgradedelayssecs = new float[0];

	public string Entryid 
	{
		get{return entryid;}
		set{entryid = value;}
	}

	public int Maxlevel 
	{
		get{return maxlevel;}
		set{maxlevel = value;}
	}

	/// <summary>
	/// The getters return the stored arrays, so writes through them change this entry.
	/// </summary>
	public int[] Staffslots 
	{
		get{return staffslots;}
		set{staffslots = value;}
	}

	public float[] Stafflapsesecs 
	{
		get{return stafflapsesecs;}
		set{stafflapsesecs = value;}
	}

	public float[] Upgradedelayssecs 
	{
		get{return upgradedelayssecs;}
		set{upgradedelayssecs = value;}
	}
}
