/*
 * Unity ScriptableObject holding PopupOfferEntriesData rows; OnEnable replaces a null dataArray
 * with an empty one, so readers can loop without a null check.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupOfferEntries : ScriptableObject
{
	public PopupOfferEntriesData[] dataArray;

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
			this.dataArray = new PopupOfferEntriesData[0];
		}
	}
}
