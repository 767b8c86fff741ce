/*
 * A mission row of two strings, three enums, four ints and fifteen arrays, all private serialized
 * fields behind properties that return or overwrite them without checks. Unity saves the enum
 * fields by their underlying integers, so renumbering ObjectiveFamily, ObjectiveAmountType or
 * ObjectiveAmountDirection changes what existing rows read back. Every array begins zero-length
 * rather than null, but a setter can still assign null. Getters return the stored array itself, so
 * changing its elements changes the row.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondaryMissionDataEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private ObjectiveFamily objectivefamily;

	[SerializeField]
	private string objectiveid;

	[SerializeField]
	private ObjectiveAmountType objectiveamounttype;

	[SerializeField]
	private ObjectiveAmountDirection objectiveamountdirection;

	/// <summary>
	/// objectiveamount, difficulty, unlocklevel and dropofflevel are plain ints; nothing here
	/// bounds them or compares unlocklevel with dropofflevel.
	/// </summary>
	[SerializeField]
	private int objectiveamount;

	[SerializeField]
	private int difficulty;

	[SerializeField]
	private int unlocklevel;

	[SerializeField]
	private int dropofflevel;

	/// <summary>
	/// The text fields are string arrays rather than single strings, and the class does not require
	/// them to share a length.
	/// </summary>
	[SerializeField]
	private string[] missiontitle = new string[0];

	[SerializeField]
	private string[] missiondescription = new string[0];

	[SerializeField]
	private string[] successsubtitle = new string[0];

	[SerializeField]
	private string[] successdescription = new string[0];

	[SerializeField]
	private string[] successtitle = new string[0];

	/// <summary>
	/// Reward types and reward amounts are both string arrays; the amounts are not parsed into
	/// numbers here, and the two lengths are not compared.
	/// </summary>
	[SerializeField]
	private string[] missionrewardtype = new string[0];

	[SerializeField]
	private string[] missionrewardamount = new string[0];

	/// <summary>
	/// Three separate operation-id arrays; each may be empty or a different length, and nothing
	/// here merges them.
	/// </summary>
	[SerializeField]
	private string[] operationid1st = new string[0];

	[SerializeField]
	private string[] operationid2nd = new string[0];

	[SerializeField]
	private string[] operationid3rd = new string[0];

	[SerializeField]
	private string[] briefdescription = new string[0];

	/// <summary>
	/// staff, staffenergyrequired, staffskillrequired and staffskilllevelrequired are independent
	/// arrays, so code pairing them by index must check each length itself.
	/// </summary>
	[SerializeField]
	private string[] staff = new string[0];

	[SerializeField]
	private int[] staffenergyrequired = new int[0];

	[SerializeField]
	private string[] staffskillrequired = new string[0];

	[SerializeField]
	private int[] staffskilllevelrequired = new int[0];

	/// <summary>
	/// The property order differs from the field order; Unity serializes fields, so reordering the
	/// properties has no effect on saved data.
	/// </summary>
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

	public string[] Missiontitle
	{
		get
		{
			return this.missiontitle;
		}
		set
		{
			this.missiontitle = value;
		}
	}

	public string[] Missiondescription
	{
		get
		{
			return this.missiondescription;
		}
		set
		{
			this.missiondescription = value;
		}
	}

	public string[] Successsubtitle
	{
		get
		{
			return this.successsubtitle;
		}
		set
		{
			this.successsubtitle = value;
		}
	}

	public string[] Successdescription
	{
		get
		{
			return this.successdescription;
		}
		set
		{
			this.successdescription = value;
		}
	}

	public string[] Successtitle
	{
		get
		{
			return this.successtitle;
		}
		set
		{
			this.successtitle = value;
		}
	}

	public string[] Missionrewardtype
	{
		get
		{
			return this.missionrewardtype;
		}
		set
		{
			this.missionrewardtype = value;
		}
	}

	public string[] Missionrewardamount
	{
		get
		{
			return this.missionrewardamount;
		}
		set
		{
			this.missionrewardamount = value;
		}
	}

	/// <summary>
	/// C# allows assigning a value outside the enum's defined members, and this setter stores it as
	/// is.
	/// </summary>
	public ObjectiveFamily OBJECTIVEFAMILY
	{
		get
		{
			return this.objectivefamily;
		}
		set
		{
			this.objectivefamily = value;
		}
	}

	public string Objectiveid
	{
		get
		{
			return this.objectiveid;
		}
		set
		{
			this.objectiveid = value;
		}
	}

	public ObjectiveAmountType OBJECTIVEAMOUNTTYPE
	{
		get
		{
			return this.objectiveamounttype;
		}
		set
		{
			this.objectiveamounttype = value;
		}
	}

	public ObjectiveAmountDirection OBJECTIVEAMOUNTDIRECTION
	{
		get
		{
			return this.objectiveamountdirection;
		}
		set
		{
			this.objectiveamountdirection = value;
		}
	}

	public int Objectiveamount
	{
		get
		{
			return this.objectiveamount;
		}
		set
		{
			this.objectiveamount = value;
		}
	}

	public int Difficulty
	{
		get
		{
			return this.difficulty;
		}
		set
		{
			this.difficulty = value;
		}
	}

	public int Unlocklevel
	{
		get
		{
			return this.unlocklevel;
		}
		set
		{
			this.unlocklevel = value;
		}
	}

	public int Dropofflevel
	{
		get
		{
			return this.dropofflevel;
		}
		set
		{
			this.dropofflevel = value;
		}
	}

	public string[] Operationid1st
	{
		get
		{
			return this.operationid1st;
		}
		set
		{
			this.operationid1st = value;
		}
	}

	public string[] Operationid2nd
	{
		get
		{
			return this.operationid2nd;
		}
		set
		{
			this.operationid2nd = value;
		}
	}

	public string[] Operationid3rd
	{
		get
		{
			return this.operationid3rd;
		}
		set
		{
			this.operationid3rd = value;
		}
	}

	public string[] Briefdescription
	{
		get
		{
			return this.briefdescription;
		}
		set
		{
			this.briefdescription = value;
		}
	}

	public string[] Staff
	{
		get
		{
			return this.staff;
		}
		set
		{
			this.staff = value;
		}
	}

	public int[] Staffenergyrequired
	{
		get
		{
			return this.staffenergyrequired;
		}
		set
		{
			this.staffenergyrequired = value;
		}
	}

	public string[] Staffskillrequired
	{
		get
		{
			return this.staffskillrequired;
		}
		set
		{
			this.staffskillrequired = value;
		}
	}

	public int[] Staffskilllevelrequired
	{
		get
		{
			return this.staffskilllevelrequired;
		}
		set
		{
			this.staffskilllevelrequired = value;
		}
	}
}
