/*
 * Serializable row of four ints, each held in a private serialized field and exposed by a property
 * that reads or writes it with no range check.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondaryMissionConfigEntriesData
{
	[SerializeField]
	private int minlevel;

	/// <summary>
	/// The three amount fields accept any int, including zero and negatives; nothing here sums or
	/// bounds them.
	/// </summary>
	[SerializeField]
	private int operationmissionsamount;

	[SerializeField]
	private int managementmissionsamount;

	[SerializeField]
	private int passivemissionsamount;

	public int Minlevel
	{
		get
		{
			return this.minlevel;
		}
		set
		{
			this.minlevel = value;
		}
	}

	public int Operationmissionsamount
	{
		get
		{
			return this.operationmissionsamount;
		}
		set
		{
			this.operationmissionsamount = value;
		}
	}

	public int Managementmissionsamount
	{
		get
		{
			return this.managementmissionsamount;
		}
		set
		{
			this.managementmissionsamount = value;
		}
	}

	public int Passivemissionsamount
	{
		get
		{
			return this.passivemissionsamount;
		}
		set
		{
			this.passivemissionsamount = value;
		}
	}
}
