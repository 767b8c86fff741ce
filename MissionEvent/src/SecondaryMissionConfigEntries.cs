/*
 * Asset for SecondaryMissionConfigEntriesData rows; OnEnable turns a null dataArray into an empty
 * array, so a loop over it runs zero times rather than throwing.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondaryMissionConfigEntries : ScriptableObject
{
	public SecondaryMissionConfigEntriesData[] dataArray;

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
			this.dataArray = new SecondaryMissionConfigEntriesData[0];
		}
	}
}
