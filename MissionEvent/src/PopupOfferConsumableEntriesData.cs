/*
 * Holds one popup-offer row in fourteen private fields that Unity serializes because of
 * [SerializeField]. Each field has a public property whose getter returns it and whose setter
 * overwrites it. No setter validates, converts or signals a change, so whatever a caller assigns,
 * null strings and negative numbers included, is stored and later serialized as is.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupOfferConsumableEntriesData
{
	[SerializeField]
	private string offerid;

	/// <summary>
	/// Unity stores this enum by its underlying integer, so reordering or renumbering
	/// PopupOfferType members changes which member existing serialized rows read back as.
	/// </summary>
	[SerializeField]
	private PopupOfferType popupoffertype;

	[SerializeField]
	private string itemtype;

	[SerializeField]
	private string titlekey;

	[SerializeField]
	private string desckey;

	[SerializeField]
	private string iconname;

	[SerializeField]
	private string iconbundle;

	/// <summary>
	/// amount, duration and salevalue are ints and effectamount is a float; none is bounded here,
	/// so zero or negative values pass through untouched.
	/// </summary>
	[SerializeField]
	private int amount;

	[SerializeField]
	private int duration;

	[SerializeField]
	private float effectamount;

	[SerializeField]
	private string rewardid;

	[SerializeField]
	private string ribbontext;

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

	public PopupOfferType POPUPOFFERTYPE
	{
		get
		{
			return this.popupoffertype;
		}
		set
		{
			this.popupoffertype = value;
		}
	}

	public string Itemtype
	{
		get
		{
			return this.itemtype;
		}
		set
		{
			this.itemtype = value;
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

	public string Iconname
	{
		get
		{
			return this.iconname;
		}
		set
		{
			this.iconname = value;
		}
	}

	public string Iconbundle
	{
		get
		{
			return this.iconbundle;
		}
		set
		{
			this.iconbundle = value;
		}
	}

	public int Amount
	{
		get
		{
			return this.amount;
		}
		set
		{
			this.amount = value;
		}
	}

	public int Duration
	{
		get
		{
			return this.duration;
		}
		set
		{
			this.duration = value;
		}
	}

	public float Effectamount
	{
		get
		{
			return this.effectamount;
		}
		set
		{
			this.effectamount = value;
		}
	}

	public string Rewardid
	{
		get
		{
			return this.rewardid;
		}
		set
		{
			this.rewardid = value;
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
