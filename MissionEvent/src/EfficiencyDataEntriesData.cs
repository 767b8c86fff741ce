using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="EfficiencyData"/>, used on the inspector.
/// </summary>
[Serializable]
public class EfficiencyDataEntriesData
{
	/// <summary>
	/// A new entry holds the enum's zero value and an efficiency of 0 until edited.
	/// </summary>
	[SerializeField]
	EfficiencyTypes		efficiencytypes;

	[SerializeField]
	float		efficiencyvalue;

	public EfficiencyTypes EFFICIENCYTYPES 
	{
		get{return efficiencytypes;}
		set{efficiencytypes = value;}
	}

	public float Efficiencyvalue 
	{
		get{return efficiencyvalue;}
		set{efficiencyvalue = value;}
	}
}
