/*
 * Serializable row of four strings and one int, each kept in a private serialized field and passed
 * straight through by its property with no validation.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupOfferStaffEntriesData
{
	[SerializeField]
	private string offerid;

	[SerializeField]
	private string staffid;

	[SerializeField]
	private string ribbontext;

	/// <summary>
	/// salevalue has no bound here, so zero and negative values are stored unchanged.
	/// </summary>
	[SerializeField]
	private int salevalue;

	[SerializeField]
	private string slotid;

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

	public string Staffid
	{
		get
		{
			return this.staffid;
		}
		set
		{
			this.staffid = value;
		}
	}

	public string Ribbontext
	{
		get
		{
			return this.ribbontext;
		}
		set
		{
			this.ribbontext = value;
		}
	}

	public int Salevalue
	{
		get
		{
			return this.salevalue;
		}
		set
		{
			this.salevalue = value;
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
}
