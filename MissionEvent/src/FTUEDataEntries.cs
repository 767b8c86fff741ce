using UnityEngine;
using System;

[Serializable]
public class FTUEDataEntries : ScriptableObject
{
	/// <summary>
	/// Rows of this sheet; never null after OnEnable.
	/// </summary>
	public FTUEDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Runs on load so dataArray is at least an empty array.
		if (dataArray == null) {
			dataArray = new FTUEDataEntriesData[0];
		}
	}
}
