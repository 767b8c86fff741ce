/*
 * ScriptableObject keeping ResearchDepartmentEntriesData rows; OnEnable replaces a null dataArray
 * with a zero-length array.
 */
using System;
using UnityEngine;

[Serializable]
public class ResearchDepartmentEntries : ScriptableObject
{
	public ResearchDepartmentEntriesData[] dataArray;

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
			this.dataArray = new ResearchDepartmentEntriesData[0];
		}
	}
}
