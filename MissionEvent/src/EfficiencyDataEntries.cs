using UnityEngine;
using System;

[Serializable]
public class EfficiencyDataEntries : ScriptableObject
{
	/// <summary>
	/// Rows of this sheet; never null after OnEnable.
	/// </summary>
	public EfficiencyDataEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Ensures dataArray is at least empty when the asset loads.
		if (dataArray == null) {
			dataArray = new EfficiencyDataEntriesData[0];
		}
	}
}
