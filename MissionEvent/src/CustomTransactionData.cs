/*
 * Stores a list of transaction rows as a Unity asset, each row with an id, a cost and a collected
 * count, along with sheet and worksheet names.
 */
using UnityEngine;

[System.Serializable]
public class CustomTransactionData : ScriptableObject {	
	public CustomTransactionDataData[] dataArray;
	
	[SerializeField][HideInInspector]
	public string SheetName = string.Empty;
	
	[SerializeField][HideInInspector]
	public string WorksheetName = string.Empty;
	
	private void OnEnable() {
		// Runs when the asset loads, so code reading dataArray gets an empty array instead of
		// null.
		if(dataArray == null) {
			dataArray = new CustomTransactionDataData[0];
		}
	}

}
[System.Serializable]
public class CustomTransactionDataData {
	[SerializeField]
	private string transactionid;
	[SerializeField]
	private int cost;
	[SerializeField]
	private int collected;
	
	public string Transactionid {
		get{ return transactionid; }
		set{ transactionid = value; }
	}
	public int Cost {
		get{ return cost; }
		set{ cost = value; }
	}
	public int Collected {
		get{ return collected; }
		set{ collected = value; }
	}
}
