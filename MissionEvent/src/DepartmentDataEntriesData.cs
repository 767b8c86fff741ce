/*
 * Holds one editable record of department settings as plain serialized data. Unity stores the
 * private fields and shows them in the inspector because of SerializeField, and each public
 * property reads or writes its field directly, with no checks, copying or side effects. No field
 * depends on another in this code, so the setters can be called in any order.
 */
using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="DepartmentData"/>, used on the inspector.
/// </summary>
[Serializable]
public class DepartmentDataEntriesData
{
	/// <summary>
	/// Renaming any serialized field here drops values already saved under the old name, unless the
	/// old name is kept with Unity's FormerlySerializedAs attribute.
	/// </summary>
	[SerializeField]
	DepartmentType	departmenttype;

	[SerializeField]
	string		namelocalizedkey;

	[SerializeField]
	string		assetname;

	[SerializeField]
	string		onconstructionassetname;

	[SerializeField]
	string		assetbundlename;

	/// <summary>
	/// Array fields start as empty arrays, so a new instance has no null arrays. The setters below
	/// accept null, though, so readers cannot rely on that.
	/// </summary>
	[SerializeField]
	float[]		buildingdelay	= new float[0];

	/// <summary>
	/// Plain int with no range check; zero or negative values are stored as given.
	/// </summary>
	[SerializeField]
	int			slotsneeded;

	/// <summary>
	/// Enum fields hold the enum's zero value until they are set.
	/// </summary>
	[SerializeField]
	DepartmentLogicType	departmentlogictype;

	[SerializeField]
	string		logicentryid;

	[SerializeField]
	int[]		reputationlimits = new int[0];

	[SerializeField]
	float[]		salepercentages = new float[0];

	[SerializeField]
	StaffCategory	staffcategory;

	[SerializeField]
	float[]		staffenergyconsumption = new float[0];

	[SerializeField]
	string[]	staffpopulationassetname = new string[0];

	[SerializeField]
	string		staffpopulationassetbundlename;

	[SerializeField]
	int[]		maxminfloor = new int[0];

	[SerializeField]
	bool		forcetoborderstoconstruct;

	[SerializeField]
	string[]	assetvariations = new string[0];

	[SerializeField]
	bool		initiallylocked;

	public DepartmentType DEPARTMENTTYPE 
	{
		get{return departmenttype;}
		set{departmenttype = value;}
	}

	public string Namelocalizedkey 
	{
		get{return namelocalizedkey;}
		set{namelocalizedkey = value;}
	}

	public string Assetname 
	{
		get{return assetname;}
		set{assetname = value;}
	}

	public string Onconstructionassetname 
	{
		get{return onconstructionassetname;}
		set{onconstructionassetname = value;}
	}

	public string Assetbundlename 
	{
		get{return assetbundlename;}
		set{assetbundlename = value;}
	}

	/// <summary>
	/// Array getters return the stored array itself, so writing into one of its elements changes
	/// this entry's data.
	/// </summary>
	public float[] Buildingdelay 
	{
		get{return buildingdelay;}
		set{buildingdelay = value;}
	}

	public int Slotsneeded
	{
		get{return slotsneeded;}
		set{slotsneeded = value;}
	}

	public DepartmentLogicType DEPARTMENTLOGICTYPE 
	{
		get{return departmentlogictype;}
		set{departmentlogictype = value;}
	}

	public string Logicentryid 
	{
		get{return logicentryid;}
		set{logicentryid = value;}
	}

	public int[] Reputationlimits 
	{
		get{return reputationlimits;}
		set{reputationlimits = value;}
	}

	public float[] Salepercentages 
	{
		get{return salepercentages;}
		set{salepercentages = value;}
	}

	public StaffCategory STAFFCATEGORY 
	{
		get{return staffcategory;}
		set{staffcategory = value;}
	}

	public float[] Staffenergyconsumption 
	{
		get{return staffenergyconsumption;}
		set{staffenergyconsumption = value;}
	}

	public string[] Staffpopulationassetname 
	{
		get{return staffpopulationassetname;}
		set{staffpopulationassetname = value;}
	}

	public string Staffpopulationassetbundlename 
	{
		get{return staffpopulationassetbundlename;}
		set{staffpopulationassetbundlename = value;}
	}

	public int[] Maxminfloor 
	{
		get{return maxminfloor;}
		set{maxminfloor = value;}
	}

	public bool Forcetoborderstoconstruct 
	{
		get{return forcetoborderstoconstruct;}
		set{forcetoborderstoconstruct = value;}
	}

	public string[] Assetvariations 
	{
		get{return assetvariations;}
		set{assetvariations = value;}
	}

	public bool Initiallylocked 
	{
		get{return initiallylocked;}
		set{initiallylocked = value;}
	}
}
