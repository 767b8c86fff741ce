/*
 * Popup model holding a title key and parallel lists of reward items and their amounts, kept as
 * strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseRewardPopUpModel : PopUpModel
{
	public string titleLocKey = string.Empty;

	public List<string> itemsToReward = new List<string>();
	public List<string> itemToRewardAmount = new List<string>();
	
	public PurchaseRewardPopUpModel()
	{
		popUpIndex = PopUpSceneIndex.PurchaseRewardPopUp;
	}
}
