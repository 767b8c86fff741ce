using UnityEngine;

/// <summary>
/// Sheet asset whose row array is never null once enabled.
/// </summary>
[System.Serializable]
public class DepartmentAssetVariations  : ScriptableObject
{
	public DepartmentAssetVariationsData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Unity calls OnEnable when the asset loads, so readers can iterate dataArray without a
		// null check; an empty sheet gives zero rows.
		if (dataArray == null) {
			dataArray = new DepartmentAssetVariationsData[0];
		}
	}
}
