/*
 * Serializable offer row of five strings and one int, each behind a property that returns or
 * overwrites its private field with no checks. Unity serializes the fields, not the properties.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourcesOffersDataEntriesData
{
	[SerializeField]
	private string offerid;

	[SerializeField]
	private string titlekey;

	[SerializeField]
	private string desckey;

	[SerializeField]
	private string slotid;

	/// <summary>
	/// amountreward is an int with no bound here, so zero or negative amounts are stored unchanged.
	/// </summary>
	[SerializeField]
	private int amountreward;

	[SerializeField]
	private string offericonname;

	public string Offerid
	{
		get
		{
			return this.offerid;
		}
		set
		{
			this.offerid = value;
		}
	}

	public string Titlekey
	{
		get
		{
			return this.titlekey;
		}
		set
		{
			this.titlekey = value;
		}
	}

	public string Desckey
	{
		get
		{
			return this.desckey;
		}
		set
		{
			this.desckey = value;
		}
	}

	public string Slotid
	{
		get
		{
			return this.slotid;
		}
		set
		{
			this.slotid = value;
		}
	}

	public int Amountreward
	{
		get
		{
			return this.amountreward;
		}
		set
		{
			this.amountreward = value;
		}
	}

	public string Offericonname
	{
		get
		{
			return this.offericonname;
		}
		set
		{
			this.offericonname = value;
		}
	}
}
