using UnityEngine;
using System;

[Serializable]
public class EnergyRegeneratorEntries : ScriptableObject
{
	/// <summary>
	/// Rows of this sheet; never null after OnEnable.
	/// </summary>
	public EnergyRegeneratorEntriesData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Unity runs this on load, so dataArray is at least an empty array afterwards.
		if (dataArray == null) {
			dataArray = new EnergyRegeneratorEntriesData[0];
		}
	}
}
