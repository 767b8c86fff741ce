using UnityEngine;

/// <summary>
/// One difficulty row; fields are private and serialized so the sheet importer and Inspector can
/// write them while code goes through the properties.
/// </summary>
[System.Serializable]
public class DifficultyDataData
{
	[SerializeField]
	int difficultylevel;

	[SerializeField]
	bool hashints;

	[SerializeField]
	int startlifepoints;

	[SerializeField]
	int interactionarea;

	/// <summary>
	/// Holds a key, not display text, so the name must be resolved before it is shown.
	/// </summary>
	[SerializeField]
	string difficultynamekey;

	public int Difficultylevel { get { return difficultylevel; } set { difficultylevel = value; } }
	public bool Hashints { get { return hashints; } set { hashints = value; } }
	public int Startlifepoints { get { return startlifepoints; } set { startlifepoints = value; } }
	public int Interactionarea { get { return interactionarea; } set { interactionarea = value; } }
	public string Difficultynamekey { get { return difficultynamekey; } set { difficultynamekey = value; } }
}

[System.Serializable]
public class DifficultyData  : ScriptableObject
{
	/// <summary>
	/// Difficulty rows in sheet order; never null after OnEnable.
	/// </summary>
	public DifficultyDataData[] dataArray;

	// Comment or uncomment the following lines to advoid storing Sheet Name and Table Name in your data file
	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string SheetName = string.Empty;

	[UnityEngine.HideInInspector] 
	[SerializeField]
	public string WorksheetName = string.Empty;

	// ^ Comment or uncomment the above lines to advoid storing Sheet Name and Table Name in your data file

	private void OnEnable () {
		// Gives an empty array when no rows were stored, so lookups find nothing instead of
		// throwing.
		if (dataArray == null) {
			dataArray = new DifficultyDataData[0];
		}
	}
}
