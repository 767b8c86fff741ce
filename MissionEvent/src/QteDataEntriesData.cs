/*
 * Serializable row of an id, a message string and a string array, each reached through a
 * pass-through property.
 */
using System;
using UnityEngine;

[Serializable]
public class QteDataEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private string startmessage;

	/// <summary>
	/// Starts empty, not null; the getter hands out this same array, so editing its elements edits
	/// the row.
	/// </summary>
	[SerializeField]
	private string[] qteelements = new string[0];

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

	public string[] Qteelements
	{
		get
		{
			return this.qteelements;
		}
		set
		{
			this.qteelements = value;
		}
	}

	public string Startmessage
	{
		get
		{
			return this.startmessage;
		}
		set
		{
			this.startmessage = value;
		}
	}
}
