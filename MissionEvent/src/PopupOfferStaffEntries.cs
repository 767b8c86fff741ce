/*
 * ScriptableObject asset for PopupOfferStaffEntriesData rows; OnEnable turns a null dataArray into
 * a zero-length array, so iterating after enabling does not hit null.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupOfferStaffEntries : ScriptableObject
{
	public PopupOfferStaffEntriesData[] dataArray;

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
			this.dataArray = new PopupOfferStaffEntriesData[0];
		}
	}
}
