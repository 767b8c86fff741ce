/*
 * Asset wrapping an array of QteConfigEntriesData; after OnEnable, dataArray is non-null and is
 * empty when nothing was serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class QteConfigEntries : ScriptableObject
{
	public QteConfigEntriesData[] dataArray;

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
			this.dataArray = new QteConfigEntriesData[0];
		}
	}
}
