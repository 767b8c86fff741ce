using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="FTUEData"/>, used on the inspector.
/// </summary>
[Serializable]
public class FTUEDataEntriesData 
{
	/// <summary>
	/// Every array starts empty rather than null, and each length is set on its own; this class
	/// never keeps them equal.
	/// </summary>
	[SerializeField]
	string[]		stafftoassign = new string[0];

	[SerializeField]
	int[]		deptroomtouse = new int[0];

	[SerializeField]
	float[]		constructionremainingtime = new float[0];

	[SerializeField]
	string[]	departmenttypename = new string[0];

	/// <summary>
	/// The stored array is returned directly, not copied.
	/// </summary>
	public string[] Stafftoassign 
	{
		get{return stafftoassign;}
		set{stafftoassign = value;}
	}

	public int[] Deptroomtouse 
	{
		get{return deptroomtouse;}
		set{deptroomtouse = value;}
	}

	public float[] Constructionremainingtime 
	{
		get{return constructionremainingtime;}
		set{constructionremainingtime = value;}
	}

	public string[] Departmenttypename 
	{
		get{return departmenttypename;}
		set{departmenttypename = value;}
	}
}
