/*
 * Unity asset for ResearchNodesDataEntriesData rows; OnEnable substitutes an empty array for a
 * null dataArray, so dataArray is not null after enabling.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchNodesDataEntries : ScriptableObject
{
	public ResearchNodesDataEntriesData[] dataArray;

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
			this.dataArray = new ResearchNodesDataEntriesData[0];
		}
	}
}
