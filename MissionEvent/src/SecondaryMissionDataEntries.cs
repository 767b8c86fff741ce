/*
 * ScriptableObject holding SecondaryMissionDataEntriesData rows; OnEnable replaces a null
 * dataArray with an empty one, so any read after enabling gets an array.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondaryMissionDataEntries : ScriptableObject
{
	public SecondaryMissionDataEntriesData[] dataArray;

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
			this.dataArray = new SecondaryMissionDataEntriesData[0];
		}
	}
}
