/*
 * A seasonal-decoration row of six strings and eleven string arrays, all private serialized fields
 * whose properties return or overwrite them directly. Several arrays come in name and bundle
 * pairs, such as environmentdecorationassetnames with environmentdecorationassetbundles. Each
 * array is still stored and set on its own, so the class does not keep paired lengths equal.
 * Arrays start empty rather than null, and getters hand out the stored array itself.
 */
using System;
using UnityEngine;

[Serializable]
public class SeasonalDecorationsEntriesData
{
	[SerializeField]
	private string eventdecorationid;

	/// <summary>
	/// The start and end dates are kept as raw strings; this class neither parses them nor checks
	/// their order, so their format is whatever the serialized data holds.
	/// </summary>
	[SerializeField]
	private string eventstartdate;

	[SerializeField]
	private string eventenddate;

	[SerializeField]
	private string pathtoresourceassets;

	/// <summary>
	/// Two independent strings; this class does not check that one is set when the other is.
	/// </summary>
	[SerializeField]
	private string cameraeffectsnameassetname;

	[SerializeField]
	private string cameraeffectsassetbundle;

	/// <summary>
	/// Name array whose matching bundle array follows; the two are sized independently, so an index
	/// in one need not have an entry in the other.
	/// </summary>
	[SerializeField]
	private string[] environmentdecorationassetnames = new string[0];

	[SerializeField]
	private string[] environmentdecorationassetbundles = new string[0];

	[SerializeField]
	private string[] hospitaltiledecorationassetnames = new string[0];

	[SerializeField]
	private string[] hospitaltiledecorationassetbundles = new string[0];

	[SerializeField]
	private string[] roofdecorationassetnames = new string[0];

	[SerializeField]
	private string[] roofdecorationassetbundles = new string[0];

	/// <summary>
	/// Another name and bundle array pair, again with no length check between them.
	/// </summary>
	[SerializeField]
	private string[] departmentcoverdecorationassetname = new string[0];

	[SerializeField]
	private string[] departmentcoverdecorationassetbundle = new string[0];

	/// <summary>
	/// The three material-change arrays are separate; this class does not relate sourceids,
	/// sourcebundle and targetids by index or length.
	/// </summary>
	[SerializeField]
	private string[] materialchangesourceids = new string[0];

	[SerializeField]
	private string[] materialchangesourcebundle = new string[0];

	[SerializeField]
	private string[] materialchangetargetids = new string[0];

	/// <summary>
	/// The properties below store whatever string or array is assigned, including null, which
	/// replaces the empty default.
	/// </summary>
	public string Eventdecorationid
	{
		get
		{
			return this.eventdecorationid;
		}
		set
		{
			this.eventdecorationid = value;
		}
	}

	public string Eventstartdate
	{
		get
		{
			return this.eventstartdate;
		}
		set
		{
			this.eventstartdate = value;
		}
	}

	public string Eventenddate
	{
		get
		{
			return this.eventenddate;
		}
		set
		{
			this.eventenddate = value;
		}
	}

	public string Pathtoresourceassets
	{
		get
		{
			return this.pathtoresourceassets;
		}
		set
		{
			this.pathtoresourceassets = value;
		}
	}

	public string Cameraeffectsnameassetname
	{
		get
		{
			return this.cameraeffectsnameassetname;
		}
		set
		{
			this.cameraeffectsnameassetname = value;
		}
	}

	public string Cameraeffectsassetbundle
	{
		get
		{
			return this.cameraeffectsassetbundle;
		}
		set
		{
			this.cameraeffectsassetbundle = value;
		}
	}

	public string[] Environmentdecorationassetnames
	{
		get
		{
			return this.environmentdecorationassetnames;
		}
		set
		{
			this.environmentdecorationassetnames = value;
		}
	}

	public string[] Environmentdecorationassetbundles
	{
		get
		{
			return this.environmentdecorationassetbundles;
		}
		set
		{
			this.environmentdecorationassetbundles = value;
		}
	}

	public string[] Hospitaltiledecorationassetnames
	{
		get
		{
			return this.hospitaltiledecorationassetnames;
		}
		set
		{
			this.hospitaltiledecorationassetnames = value;
		}
	}

	public string[] Hospitaltiledecorationassetbundles
	{
		get
		{
			return this.hospitaltiledecorationassetbundles;
		}
		set
		{
			this.hospitaltiledecorationassetbundles = value;
		}
	}

	public string[] Roofdecorationassetnames
	{
		get
		{
			return this.roofdecorationassetnames;
		}
		set
		{
			this.roofdecorationassetnames = value;
		}
	}

	public string[] Roofdecorationassetbundles
	{
		get
		{
			return this.roofdecorationassetbundles;
		}
		set
		{
			this.roofdecorationassetbundles = value;
		}
	}

	public string[] Departmentcoverdecorationassetname
	{
		get
		{
			return this.departmentcoverdecorationassetname;
		}
		set
		{
			this.departmentcoverdecorationassetname = value;
		}
	}

	public string[] Departmentcoverdecorationassetbundle
	{
		get
		{
			return this.departmentcoverdecorationassetbundle;
		}
		set
		{
			this.departmentcoverdecorationassetbundle = value;
		}
	}

	public string[] Materialchangesourceids
	{
		get
		{
			return this.materialchangesourceids;
		}
		set
		{
			this.materialchangesourceids = value;
		}
	}

	public string[] Materialchangesourcebundle
	{
		get
		{
			return this.materialchangesourcebundle;
		}
		set
		{
			this.materialchangesourcebundle = value;
		}
	}

	public string[] Materialchangetargetids
	{
		get
		{
			return this.materialchangetargetids;
		}
		set
		{
			this.materialchangetargetids = value;
		}
	}
}
