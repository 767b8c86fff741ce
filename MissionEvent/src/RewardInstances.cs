/*
 * Unity asset holding an array of RewardInstancesData; OnEnable swaps a null dataArray for an
 * empty array, so callers can iterate without a null test.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardInstances : ScriptableObject
{
	public RewardInstancesData[] dataArray;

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
			this.dataArray = new RewardInstancesData[0];
		}
	}
}
