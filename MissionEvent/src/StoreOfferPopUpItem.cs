/*
 * The base behaviour for one offer row in the store-offer pop-up. init stores the id and owning
 * controller, lets a subclass load the offer data, then fills in the labels. On click, the price
 * is compared with the player's balance in its currency: the offer is either bought through
 * processOfferPurchase or handed back to the controller for the not-enough-currency flow.
 * Player-data change notifications refresh the owned amount only for active items and only for
 * item purchases.
 */
using SelriNex.Unity.Base.SDK;
using UnityEngine;
using UnityEngine.UI;

public class StoreOfferPopUpItem : MonoBehaviour
{
    [SerializeField] protected GameObject _offerContainer = null;
    [SerializeField] protected Text _offerNameText = null;
    [SerializeField] protected Image _offerImage = null;
    [SerializeField] protected Text _offerPriceText = null;

    [SerializeField] protected Text _offerDurationText = null;
    [SerializeField] protected Text _offerEffectAmountText = null;

    [SerializeField] protected Image _offerDurationImage = null;
    [SerializeField] protected Image _offerEffectAmountImage = null;

    [SerializeField] protected GameObject _offerDurationContainer = null;
    [SerializeField] protected GameObject _offerEffectAmountContainer = null;

    [SerializeField] protected Text _quantityValue = null;

    [SerializeField] protected GameObject _offerHighlightObj = null;

    [SerializeField] protected Button _offerPurchaseButton = null;
    [SerializeField] protected AssetLoaderAsyncOperation _offerAsyncLoader;

    protected string _offerId;
    protected string _titleKey;
    protected int _amount;
    protected int _duration;
    protected float _effectAmount;
    protected int _cost;
    protected bool _isHighlighted;
    protected CurrencyTypes _costType;
    protected StoreOfferState _offerState;
    protected PopUpController _popUpController;

    public void init(string offerId, PopUpController popUpController)
    {
        _offerId = offerId;
        _popUpController = popUpController;
        // Must run before showOffer, which reads the fields it fills in. Any field it leaves unset
        // is shown with its default value.
        configureOfferData();
        showOffer();
    }

    public virtual bool isActiveOnScene()
    {
        return gameObject != null && gameObject.activeInHierarchy && enabled;
    }

    public virtual void onInventoryChange(string reason, PlayerDataUpdatedData updatedData)
    {
        if (!isActiveOnScene())
        {
            return;
        }

        // A null items list passes this check, while an empty list returns early.
        if (updatedData.items != null && updatedData.items.Count <= 0)
        {
            return;
        }

        // Only updates caused by an item purchase refresh the owned amount.
        if (!reason.Equals(SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought))
        {
            return;
        }

        updateCurrentOwnedAmount();
    }

    protected virtual void configureOfferData()
    {
        // Nothing here right now.
    }

    protected virtual void showOffer()
    {
        _offerNameText.text = I2.Loc.ScriptLocalization.Get(_titleKey);
        _quantityValue.text = Constants.GetCultureLocalizedAmount(_amount);
        _offerPriceText.text = Constants.GetCultureLocalizedAmount(_cost);

        if (_offerHighlightObj != null)
        {
            _offerHighlightObj.SetActive(_isHighlighted);
        }
    }

    public virtual void checkOfferState()
    {
        int playerBalanceForCost = Singleton<SlotManager>.Instance.getCurrencyAmount(_costType);
        // A cost of 100 against a balance of 99 gives NotCashEnough, and a cost of 100 against 100
        // is buyable.
        if (_cost > playerBalanceForCost)
        {
            _offerState = StoreOfferState.NotCashEnough;
        }
        else if (_cost <= playerBalanceForCost)
        {
            _offerState = StoreOfferState.Buyable;
        }
    }

    public void onOfferClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);
        // The state is recomputed on each click, so it always reflects the current balance.
        checkOfferState();
        // Any other state does nothing on click.
        switch (_offerState)
        {
            case StoreOfferState.Buyable:
                processOfferPurchase();
                break;
            case StoreOfferState.NotCashEnough:
                _popUpController.onNotEnoughCurrencyForOffer();
                break;
        }
    }

    /// <summary>
    /// The base version only plays the purchase sound. Subclasses call it first and then complete
    /// the purchase.
    /// </summary>
    protected virtual void processOfferPurchase()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
    }

    protected virtual void updateCurrentOwnedAmount()
    {
        // Nothing here right now.
    }
}
