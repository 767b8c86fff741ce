/*
 * ScriptableObject storing QteElementsDataEntriesData rows; when OnEnable runs, a null dataArray
 * is replaced with an empty array.
 */
using System;
using UnityEngine;

[Serializable]
public class QteElementsDataEntries : ScriptableObject
{
	public QteElementsDataEntriesData[] dataArray;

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
			this.dataArray = new QteElementsDataEntriesData[0];
		}
	}
}
