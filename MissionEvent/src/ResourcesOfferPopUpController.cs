/*
 * Opens a popup listing several store offers for the ids in its model. Each id containing "GBox"
 * goes to the next gacha offer item, and any other id goes to the next resource offer item. When
 * the player lacks currency, it closes itself and opens the store on the currencies tab. Coming
 * back from that store reopens the popup with the same model. The gacha items read the hospital
 * controller from this popup when buying.
 */
using SelriNex.Unity.Metrics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesOfferPopUpModel : PopUpModel
{
	public List<string> OfferId = new List<string>();
	public HospitalMainViewController HospitalController;

	public ResourcesOfferPopUpModel()
	{
		popUpIndex = PopUpSceneIndex.ResourcesOfferPopUp;
	}
}

public class ResourcesOfferPopUpController : PopUpController
{
	ResourcesOfferPopUpModel _resourcesOfferModel;

	private const string c_gachaBoxPrefix = "GBox";

	[SerializeField] ResourceOfferPopUpItem[] _resourceOfferItems = new ResourceOfferPopUpItem[0];
	[SerializeField] ResourceGachaOfferPopUpItem[] _resourceGachaOfferItems = new ResourceGachaOfferPopUpItem[0];

	public override void Init(PopUpModel model)
	{
		_resourcesOfferModel = model as ResourcesOfferPopUpModel;
		this.popUpIndex = model.popUpIndex;
		// Decline and force-close handlers are replaced only when the model supplies one, so null
		// model callbacks keep whatever the controller already held.
		_titleText.text = I2.Loc.ScriptLocalization.Get(model.titleTextKey);

		if (model.onDeclineAction != null)
		{
			_onDeclineAction = model.onDeclineAction;
		}
		if (model.onForceCloseAction != null)
		{
			_onForceCloseAction = model.onForceCloseAction;
		}

		SetResourceItemsOffersConfiguration();
	}

	/// <summary>
	/// Each array is filled in list order, using its own counter, so it needs as many slots as
	/// there are ids of its kind. For example, ids "R1", "GBox2", "R3" fill resource items 0 and 1
	/// and gacha item 0. Slots left over are never initialized here.
	/// </summary>
	private void SetResourceItemsOffersConfiguration()
	{
		int availableOfferIndex = 0;
		int availableGachaOfferIndex = 0;
		var resourceItemCount = _resourcesOfferModel.OfferId.Count;
		for (int i = 0; i < resourceItemCount; i++)
		{
			string currentOfferId = _resourcesOfferModel.OfferId[i];
			// The prefix is matched anywhere in the id, not only at its start.
			if (currentOfferId.Contains(c_gachaBoxPrefix))
			{
				_resourceGachaOfferItems[availableGachaOfferIndex].init(currentOfferId, this);
				availableGachaOfferIndex++;
			}
			else
			{
				_resourceOfferItems[availableOfferIndex].init(currentOfferId, this);
				availableOfferIndex++;
			}
		}
	}

	public HospitalMainViewController getSceneController()
	{
		return _resourcesOfferModel.HospitalController;
	}

	public override void onNotEnoughCurrencyForOffer()
	{
		StartCoroutine(loadStoreScene());
	}

	/// <summary>
	/// The popup is closed before the store scene loads. The back action then shows the same model
	/// again, with its offer list and hospital controller unchanged.
	/// </summary>
	private IEnumerator loadStoreScene()
	{
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();

		var model = new StoreSceneModel();
		model.hospitalController = _resourcesOfferModel.HospitalController;
		model.storeInitTab = StoreTabsType.Currencies;
		model.disableOtherTabsButConsumables = true;
		model.OnBackTransitionAction = () => 
		{
			Singleton<PopUpManager>.Instance.ShowPopUp(_resourcesOfferModel);
		};
		yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model, startManually:false));
	}
}
