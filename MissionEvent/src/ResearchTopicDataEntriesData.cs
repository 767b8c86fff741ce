/*
 * A research-topic row of three strings, one int and five arrays. Each value is stored in a
 * private serialized field and exposed by a property that reads and writes it directly. Arrays
 * begin empty rather than null.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchTopicDataEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private string title;

	/// <summary>
	/// Unbounded int; zero or negative values are kept as given.
	/// </summary>
	[SerializeField]
	private int playerlevelunlock;

	[SerializeField]
	private string rootnodeid;

	/// <summary>
	/// departmenttypeunlock and departmentlevelunlock are separate arrays, and this class does not
	/// match up their lengths.
	/// </summary>
	[SerializeField]
	private string[] departmenttypeunlock = new string[0];

	[SerializeField]
	private int[] departmentlevelunlock = new int[0];

	[SerializeField]
	private string[] endnodeids = new string[0];

	/// <summary>
	/// rewardtypes and rewardamounts are both string arrays; the amounts are not converted to
	/// numbers here, and the two lengths are not compared.
	/// </summary>
	[SerializeField]
	private string[] rewardtypes = new string[0];

	[SerializeField]
	private string[] rewardamounts = new string[0];

	public string Entryid
	{
		get
		{
			return this.entryid;
		}
		set
		{
			this.entryid = value;
		}
	}

	public string Title
	{
		get
		{
			return this.title;
		}
		set
		{
			this.title = value;
		}
	}

	public int Playerlevelunlock
	{
		get
		{
			return this.playerlevelunlock;
		}
		set
		{
			this.playerlevelunlock = value;
		}
	}

	public string[] Departmenttypeunlock
	{
		get
		{
			return this.departmenttypeunlock;
		}
		set
		{
			this.departmenttypeunlock = value;
		}
	}

	public int[] Departmentlevelunlock
	{
		get
		{
			return this.departmentlevelunlock;
		}
		set
		{
			this.departmentlevelunlock = value;
		}
	}

	public string Rootnodeid
	{
		get
		{
			return this.rootnodeid;
		}
		set
		{
			this.rootnodeid = value;
		}
	}

	public string[] Endnodeids
	{
		get
		{
			return this.endnodeids;
		}
		set
		{
			this.endnodeids = value;
		}
	}

	public string[] Rewardtypes
	{
		get
		{
			return this.rewardtypes;
		}
		set
		{
			this.rewardtypes = value;
		}
	}

	public string[] Rewardamounts
	{
		get
		{
			return this.rewardamounts;
		}
		set
		{
			this.rewardamounts = value;
		}
	}
}
