/*
 * Shows a pop-up listing store offers from the model's ordered offer ids. Each id is paired with
 * the scene item at the same index. Items that are active after setup subscribe to player-data
 * changes, and OnDestroy removes those handlers. When the player lacks currency, the pop-up
 * closes, the store opens, and coming back from the store reopens the pop-up with the same model,
 * which runs Init again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StoreOfferPopUpController : PopUpController
{
    [SerializeField] private StoreOfferPopUpItem[] offerItems = null;
    [SerializeField] private Text offerCurrentAmountOwned = null;

    /// <summary>
    /// Indexed by the consumable type's integer value in StoreOfferPopUpItemConsumable.
    /// </summary>
    [Tooltip("Icons for Consumables logic. Same order as ConsumableItemType enum. If None, then the image is simply not used.")]
    [SerializeField] private List<Sprite> _consumableDescriptionIcons;

    private StoreOfferPopUpModel _storeOfferPopUpModel;
    private int _productsOffered;
    public List<Sprite> ConsumableDescriptionIcons { get { return _consumableDescriptionIcons; } }

    /// <summary>
    /// Does not call base.Init. It sets the title and callbacks itself.
    /// </summary>
    public override void Init(PopUpModel model)
    {
        _storeOfferPopUpModel = model as StoreOfferPopUpModel;

        popUpIndex = model.popUpIndex;
        _titleText.text = I2.Loc.ScriptLocalization.Get(model.titleTextKey);

        // Callbacks are only replaced when the model supplies them, so any existing ones are kept
        // otherwise.
        if (model.onDeclineAction != null)
            _onDeclineAction = model.onDeclineAction;

        if (model.onForceCloseAction != null)
            _onForceCloseAction = model.onForceCloseAction;

        setOfferConfiguration();
    }

    private void OnDestroy()
    {
        // Tries to unsubscribe every configured item, including ones that were never subscribed.
        // Removing a handler that is not attached has no effect on a C# event.
        for (int i = 0; i < _productsOffered; i++)
        {
            // The SlotManager check covers teardown when that singleton is already gone.
            if (offerItems[i] != null && Singleton<SlotManager>.Instance != null)
            {
                Singleton<SlotManager>.Instance.onPlayerDataChanged -= offerItems[i].onInventoryChange;
            }
        }
    }

    public HospitalMainViewController getSceneController()
    {
        return _storeOfferPopUpModel.HospitalController;
    }

    private void setOfferConfiguration()
    {
        // There must be at least as many items as ids. With 3 ids and 4 items, the fourth item is
        // left untouched, while more ids than items runs past the array.
        _productsOffered = _storeOfferPopUpModel.OfferId.Count;
        StoreOfferPopUpItem offerItem = null;

        for (int i = 0; i < _productsOffered; i++)
        {
            offerItem = offerItems[i];

            offerItem.init(_storeOfferPopUpModel.OfferId[i], this);
            // Checked after init, because the item's setup can change whether it is active.
            if (offerItem.isActiveOnScene())
            {
                Singleton<SlotManager>.Instance.onPlayerDataChanged += offerItems[i].onInventoryChange;
            }
        }
    }

    public void setOfferCurrentAmountOwned(int currentOwnedAmount)
    {
        // A single label shared by all offer items.
        offerCurrentAmountOwned.text = currentOwnedAmount.ToString();
    }

    public override void onNotEnoughCurrencyForOffer()
    {
        StartCoroutine(loadStoreScene());
    }

    private IEnumerator loadStoreScene()
    {
        // Closed before the store scene loads, and reopened later by OnBackTransitionAction.
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        
        StoreSceneModel model = new StoreSceneModel();
        model.hospitalController = _storeOfferPopUpModel.HospitalController;
        model.storeInitTab = StoreTabsType.Currencies;
        model.disableOtherTabs = true;
        model.OnBackTransitionAction = () =>
        {
            // After store, return to Offers Pop Up
            Singleton<PopUpManager>.Instance.ShowPopUp(_storeOfferPopUpModel);
        };
        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model));

    }
}
