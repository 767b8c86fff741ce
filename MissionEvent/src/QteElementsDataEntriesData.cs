/*
 * Serializable row of three strings (an id, an asset name and an asset bundle name), read and
 * written through unchecked pass-through properties.
 */
using System;
using UnityEngine;

[Serializable]
public class QteElementsDataEntriesData
{
	[SerializeField]
	private string entryid;

	[SerializeField]
	private string assetname;

	[SerializeField]
	private string assetbundlename;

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

	public string Assetname
	{
		get
		{
			return this.assetname;
		}
		set
		{
			this.assetname = value;
		}
	}

	public string Assetbundlename
	{
		get
		{
			return this.assetbundlename;
		}
		set
		{
			this.assetbundlename = value;
		}
	}
}
