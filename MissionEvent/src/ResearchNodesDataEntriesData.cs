/*
 * One research-node row of five strings, two ints and seven arrays, all private serialized fields
 * behind pass-through properties. Every array starts zero-length, so a freshly built row yields
 * empty arrays rather than null, although any setter can still store null. Getters return the
 * stored array itself, so callers that change its elements change the row.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchNodesDataEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private string title;

	[SerializeField]
	private string description;

	/// <summary>
	/// currencycost and reputationreward are unbounded ints; zero or negative values are kept as
	/// given.
	/// </summary>
	[SerializeField]
	private int currencycost;

	[SerializeField]
	private int reputationreward;

	[SerializeField]
	private string boostid;

	[SerializeField]
	private string topicid;

	/// <summary>
	/// Plain strings; this class neither resolves them nor rejects duplicates.
	/// </summary>
	[SerializeField]
	private string[] nodedependencyid = new string[0];

	/// <summary>
	/// staff, staffenergyrequired, staffskillrequired and staffskilllevelrequired are four separate
	/// arrays, and this class does not keep their lengths equal, so any code pairing them by index
	/// must check bounds itself.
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
	/// Int array with no bounds applied; negative entries are stored as given.
	/// </summary>
	[SerializeField]
	private int[] resourceamountrequired = new int[0];

	[SerializeField]
	private string[] nodebranchconfiguration = new string[0];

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

	public string Title
	{
		get
		{
			return this.title;
		}
		set
		{
			this.title = value;
		}
	}

	public string Description
	{
		get
		{
			return this.description;
		}
		set
		{
			this.description = value;
		}
	}

	public string[] Nodedependencyid
	{
		get
		{
			return this.nodedependencyid;
		}
		set
		{
			this.nodedependencyid = value;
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

	public int Currencycost
	{
		get
		{
			return this.currencycost;
		}
		set
		{
			this.currencycost = value;
		}
	}

	public int[] Resourceamountrequired
	{
		get
		{
			return this.resourceamountrequired;
		}
		set
		{
			this.resourceamountrequired = value;
		}
	}

	public int Reputationreward
	{
		get
		{
			return this.reputationreward;
		}
		set
		{
			this.reputationreward = value;
		}
	}

	public string Boostid
	{
		get
		{
			return this.boostid;
		}
		set
		{
			this.boostid = value;
		}
	}

	public string[] Nodebranchconfiguration
	{
		get
		{
			return this.nodebranchconfiguration;
		}
		set
		{
			this.nodebranchconfiguration = value;
		}
	}

	public string Topicid
	{
		get
		{
			return this.topicid;
		}
		set
		{
			this.topicid = value;
		}
	}
}
