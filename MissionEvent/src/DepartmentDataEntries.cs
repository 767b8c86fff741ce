using UnityEngine;
using System;

[Serializable]
public class DepartmentDataEntries : ScriptableObject
{
	/// <summary>
	/// Rows of this sheet; OnEnable below replaces a null array with an empty one.
	/// </summary>
	public DepartmentDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Runs on asset load so callers always see an array, possibly of length zero.
		if (dataArray == null) {
			dataArray = new DepartmentDataEntriesData[0];
		}
	}
}
