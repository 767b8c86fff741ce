/*
 * Runs one resource-bundle store offer. Configuration reads the offer's resource entry for its
 * title, description, reward amount and slot price. Buying charges the slot bundle and then adds
 * the reward amount of the research item for the inspector-set _type to the inventory. It then
 * opens a store reward popup marked as a resource.
 */
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Helpers.PlayerData;

public class ResourceOfferPopUpItem : StoreOfferPopUpItem 
{
	[SerializeField]
	Text _descriptionText;

	/// <summary>
	/// This inspector value, not the offer data, decides which research item the purchase adds to
	/// the inventory.
	/// </summary>
	[SerializeField] 
	ResearchResourceType _type;

	ResearchResourceType _resourceType;
	ResourcesOffersDataEntriesData _resourceData;

	protected override void configureOfferData()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		if (!Singleton<DataManager>.Instance.ResourceOffersDataMap.TryGetValue(_offerId, out _resourceData))
		{
			GameLog.LogError(string.Format("Couldn't find resource offer with id {0}", _offerId));
		}

		Singleton<SlotManager>.Instance.getBundlePrice(_resourceData.Slotid, out _cost, out _costType);
		_titleKey = _resourceData.Titlekey;
		_amount = _resourceData.Amountreward;
		_duration = -1;
		_effectAmount = -1f;
		_descriptionText.text = ScriptLocalization.Get(_resourceData.Desckey);
	}


	protected override void showOffer()
	{
		base.showOffer();
		// Prefixes the text the base already placed in the label. For example, "5" becomes "x5".
		_quantityValue.text = "x" + _quantityValue.text;
	}

	protected override void processOfferPurchase()
	{
		base.processOfferPurchase();

		ResourcesOffersDataEntriesData resourceData = null;

		// An unknown offer id stops the purchase before any charge or inventory change.
		if (!Singleton<DataManager>.Instance.ResourceOffersDataMap.TryGetValue(_offerId , out resourceData))
		{
			return;
		}

		Singleton<SlotManager>.Instance.buyBundle(resourceData.Slotid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);
		// The bundle is charged before the inventory grows by the configured amount. Both reason
		// arguments use the research reason constant.
		Singleton<SlotManager>.Instance.changeInventory(SlotManager.researchItemId(_type), resourceData.Amountreward, Constants.REASON_RESEARCH, Constants.REASON_RESEARCH);

		var model = new StoreRewardPopUpModel();
		model.resourceData = _resourceData;
		model.itemData = null;
		model.hospitalController = null;
		model.IsResource = true;
		Singleton<PopUpManager>.Instance.ShowPopUp(model);
	}
}
