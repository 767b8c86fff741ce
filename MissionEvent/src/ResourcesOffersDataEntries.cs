/*
 * Asset of ResourcesOffersDataEntriesData rows; OnEnable fills in an empty array when dataArray is
 * null, so loops over it need no null guard.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourcesOffersDataEntries : ScriptableObject
{
	public ResourcesOffersDataEntriesData[] dataArray;

	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;

	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;

	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			this.dataArray = new ResourcesOffersDataEntriesData[0];
		}
	}
}
