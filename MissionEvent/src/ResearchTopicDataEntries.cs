/*
 * ScriptableObject with ResearchTopicDataEntriesData rows; when OnEnable finds dataArray null, it
 * assigns an empty array instead.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchTopicDataEntries : ScriptableObject
{
	public ResearchTopicDataEntriesData[] dataArray;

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
			this.dataArray = new ResearchTopicDataEntriesData[0];
		}
	}
}
