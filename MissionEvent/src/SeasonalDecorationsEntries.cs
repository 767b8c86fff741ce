/*
 * ScriptableObject holding SeasonalDecorationsEntriesData rows; OnEnable makes a null dataArray an
 * empty array, so readers after enabling need no null check.
 */
using System;
using UnityEngine;

[Serializable]
public class SeasonalDecorationsEntries : ScriptableObject
{
	public SeasonalDecorationsEntriesData[] dataArray;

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
			this.dataArray = new SeasonalDecorationsEntriesData[0];
		}
	}
}
