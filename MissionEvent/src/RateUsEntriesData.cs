/*
 * Pairs an enum key with a string value. Unity saves the enum as its integer, and the value stays
 * a raw string that nothing here parses.
 */
using System;
using UnityEngine;

[Serializable]
public class RateUsEntriesData
{
	[SerializeField]
	private RateUsConfigurationId rateusconfigurationid;

	[SerializeField]
	private string configvalue;

	public RateUsConfigurationId RATEUSCONFIGURATIONID
	{
		get
		{
			return this.rateusconfigurationid;
		}
		set
		{
			this.rateusconfigurationid = value;
		}
	}

	public string Configvalue
	{
		get
		{
			return this.configvalue;
		}
		set
		{
			this.configvalue = value;
		}
	}
}
