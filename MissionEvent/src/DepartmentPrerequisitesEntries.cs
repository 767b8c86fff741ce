using UnityEngine;
using System;

[Serializable]
public class DepartmentPrerequisitesEntries : ScriptableObject
{
	/// <summary>
	/// Rows of this sheet; never null after OnEnable.
	/// </summary>
	public DepartmentPrerequisitesEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Ensures dataArray is at least an empty array when the asset loads, so iteration needs no
		// null guard.
		if (dataArray == null) {
			dataArray = new DepartmentPrerequisitesEntriesData[0];
		}
	}
}
