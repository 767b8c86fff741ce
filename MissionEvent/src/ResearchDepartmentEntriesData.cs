/*
 * Serializable row of a string id, an int maxlevel and an int array, each passed through its
 * property unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchDepartmentEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private int maxlevel;

	/// <summary>
	/// Starts as an empty array; its length is not checked against maxlevel here.
	/// </summary>
	[SerializeField]
	private int[] upgradedelayssecs = new int[0];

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

	public int Maxlevel
	{
		get
		{
			return this.maxlevel;
		}
		set
		{
			this.maxlevel = value;
		}
	}

	public int[] Upgradedelayssecs
	{
		get
		{
			return this.upgradedelayssecs;
		}
		set
		{
			this.upgradedelayssecs = value;
		}
	}
}
