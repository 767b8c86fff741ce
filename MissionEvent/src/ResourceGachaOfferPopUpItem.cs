/*
 * Runs one gacha-box store offer inside the resources offer popup. configureOfferData reads the
 * box entry named by the offer id and takes its price from the slot manager. The amount is fixed
 * at 1, and duration and effect use -1. Buying charges the slot bundle and rolls a random reward
 * from the box's first gacha entry. It then loads the gacha scene with the result and closes the
 * popup.
 */
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SelriNex.Unity.Annotations;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Helpers.PlayerData;

public class ResourceGachaOfferPopUpItem : StoreOfferPopUpItem 
{
	[SerializeField]
	Text _descriptionText;
    ResearchResourceType _resourceType;

	/// <summary>
	/// Depends on the owning popup being a ResourcesOfferPopUpController. getSceneController is
	/// needed from it during purchase.
	/// </summary>
	private ResourcesOfferPopUpController PopUpController
	{
		get { return _popUpController as ResourcesOfferPopUpController; }
	}

    protected override void configureOfferData()
    {
		// Inactive items are left unconfigured.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		
		GachaBoxesData gachaData;
		if (!Singleton<DataManager>.Instance.GachaBoxesData.TryGetValue(_offerId, out gachaData))
		{
			GameLog.LogError(string.Format("Couldn't find resource offer with id {0}", _offerId));
		}
			
		Singleton<SlotManager>.Instance.getBundlePrice(gachaData.Slotid, out _cost, out _costType);
		_titleKey = gachaData.Offertitle;
		_amount = 1;
		_duration = -1;
		_effectAmount = -1f;
		_descriptionText.text = ScriptLocalization.Get(gachaData.Offerdescription);
    }

	protected override void showOffer()
	{
		// The quantity label is hidden after the base shows the offer, since a box always grants
		// one roll.
		base.showOffer();
		_quantityValue.enabled = false;
	}


	protected override void processOfferPurchase()
	{
		base.processOfferPurchase();
			
		GachaBoxesData gachaData = null;
			
		// The purchase is dropped without a bundle charge if the box id is unknown.
		if (!Singleton<DataManager>.Instance.GachaBoxesData.TryGetValue(_offerId, out gachaData))
		{
			return;
		}

		Singleton<SlotManager>.Instance.buyBundle(gachaData.Slotid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);

		StoreRecruitmentSceneModel storeModel;

		// Only element 0 of the box's gacha entry array is rolled.
		RecruitmentRewardFlowHandler.GiveRandomGachaReward(gachaData.Gachaentrydataarray[0], PopUpController.getSceneController(), out storeModel);
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, storeModel, startManually:false));
			
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}
}
