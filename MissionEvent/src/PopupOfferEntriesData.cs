/*
 * One row of three string ids, each exposed by a pass-through property; this class does not check
 * them for null or against any other table.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupOfferEntriesData
{
	[SerializeField]
	private string offerid;

	[SerializeField]
	private string staffofferid;

	[SerializeField]
	private string consumableofferid;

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

	public string Staffofferid
	{
		get
		{
			return this.staffofferid;
		}
		set
		{
			this.staffofferid = value;
		}
	}

	public string Consumableofferid
	{
		get
		{
			return this.consumableofferid;
		}
		set
		{
			this.consumableofferid = value;
		}
	}
}
