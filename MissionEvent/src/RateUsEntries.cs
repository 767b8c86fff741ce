/*
 * Unity asset holding RateUsEntriesData rows; OnEnable sets dataArray to an empty array if
 * serialization left it null.
 */
using System;
using UnityEngine;

[Serializable]
public class RateUsEntries : ScriptableObject
{
	public RateUsEntriesData[] dataArray;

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
			this.dataArray = new RateUsEntriesData[0];
		}
	}
}
