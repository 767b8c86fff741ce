using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="DepartmentAssetVariationsData"/>, used on the inspector.
/// </summary>
[Serializable]
public class DepartmentAssetVariationsData
{
	/// <summary>
	/// Unity saves these values under the field names, so renaming a field drops the data already
	/// saved for it.
	/// </summary>
	[SerializeField]
	string		entryid;

	[SerializeField]
	string		assetname;

	[SerializeField]
	DepartmentPlaceToUse	departmentplacetouse;

	/// <summary>
	/// Starts as an empty array so a new entry never holds null here, though the setter still
	/// accepts null.
	/// </summary>
	[SerializeField]
	int[]		maxminfloor = new int[0];

	public string Entryid 
	{
		get{return entryid;}
		set{entryid = value;}
	}

	public string Assetname 
	{
		get{return assetname;}
		set{assetname = value;}
	}

	public int[] Maxminfloor 
	{
		get{return maxminfloor;}
		set{maxminfloor = value;}
	}

	public DepartmentPlaceToUse DEPARTMENTPLACETOUSE 
	{
		get{return departmentplacetouse;}
		set{departmentplacetouse = value;}
	}

}
