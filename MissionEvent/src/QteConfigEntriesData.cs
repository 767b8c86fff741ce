/*
 * Serializable pair of a string id and a float value, both stored and returned unchanged through
 * their properties.
 */
using System;
using UnityEngine;

[Serializable]
public class QteConfigEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private float configvalue;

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

	public float Configvalue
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
