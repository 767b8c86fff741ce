using I2.Loc;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for one offer card; subclasses fill cost, currency type and display data in
/// configureOfferData.
/// </summary>
public class PopupOfferItem : MonoBehaviour
{

    [Header("General Offer Info")]
    [SerializeField] protected GameObject _offerContainer;
    [SerializeField] protected Text _offerPriceText;
    [SerializeField] protected Image _offerPriceIcon;
    [SerializeField] protected Button _offerPurchaseButton;
    [SerializeField] protected AssetLoaderAsyncOperation _offerAsyncLoader;
    [SerializeField] protected GameObject _saleContainer;
    [SerializeField] protected Text _saleText;
    [SerializeField] protected GameObject _ribbonContainer;
    [SerializeField] protected Text _ribbonText;
    [SerializeField] protected GameObject _boughtContainer;

    protected string _offerId;
    protected string _titleKey;
    protected int _amount;
    protected int _duration;
    protected int _effect;
    protected int _cost;
    protected bool _isHighlighted;
    protected CurrencyTypes _costType;
    protected StoreOfferState _offerState;
    protected bool _bought;

    protected PopupOfferController _popUpController;


    /// <summary>
    /// configureOfferData must fill _cost and _costType before showOffer displays them.
    /// </summary>
    public void init(string offerId, PopupOfferController popUpController, bool bought)
    {
        _offerId = offerId;
        _popUpController = popUpController;
        _bought = bought;

        configureOfferData();
        showOffer();

    }

    protected virtual void configureOfferData() { }

    /// <summary>
    /// Show the configure offer on screen
    /// </summary>
    protected virtual void showOffer()
    {
        _offerPriceText.text = Constants.GetCultureLocalizedAmount(_cost);
        // CurrencySprite index 0 is used for hard currency, index 1 for every other type.
        _offerPriceIcon.sprite = (_costType == CurrencyTypes.HardCurrency) ? _popUpController.CurrencySprite[0] : _popUpController.CurrencySprite[1];
    }

    /// check if a bundle can be bought
    public virtual void checkOfferState()
    {
        // Re-read on every click so the state reflects the balance at that moment.
        int CurrencyAmount = Singleton<SlotManager>.Instance.getCurrencyAmount(_costType);

        //if we don't have enough it will show a invitation to get cash
        if (_cost > CurrencyAmount)
        {
            _offerState = StoreOfferState.NotCashEnough;
        }

        //let's buy
        else if (_cost <= CurrencyAmount)
        {
            _offerState = StoreOfferState.Buyable;
        }
    }

    /// <summary>
    /// Callback for the offer click
    /// </summary>
    public void onOfferClick()
    {
        // Plays a click sound; subclasses play the purchase sound again on a buy.
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_D);

        checkOfferState();

        switch (_offerState)
        {
            //if bought it will try to give it to player
            case StoreOfferState.Buyable:
                processOfferPurchase();
                break;

            //if we don't have enough we show a invitation to buy cash
            case StoreOfferState.NotCashEnough:
                _popUpController.onNotEnoughCurrencyForOffer();
                break;
        }
    }

    /// <summary>
    /// Configure the Sale bundle
    /// </summary>
    /// <param name="saleValue">Sale value in percentage</param>
    protected void configureSale(int saleValue)
    {
        //If the saleValue is 0 we wont show it (but keep going)
        if (saleValue != 0)
        {
            // Example: a saleValue of 30 shows "30%".
            _saleContainer.SetActive(true);
            _saleText.text = saleValue + "%";
        }
        else
        {
            _saleContainer.SetActive(false);
        }
    }

       /// <summary>
    /// Configure the ribbon for a given bundle
    /// </summary>
    /// <param name="text">ribbon text</param>
    protected void configureRibbon(string ribbonKey)
    {
        //if the text is not empty
        if (string.IsNullOrEmpty(ribbonKey) == false)
        {
            _ribbonContainer.SetActive(true);
            // The ribbon text is a localization key, not display text.
            _ribbonText.text = ScriptLocalization.Get(ribbonKey);
        }
        else
        {
            _ribbonContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Set the bought state
    /// </summary>
    /// <param name="bought">bought flag</param>
   protected virtual void setBoughtState(bool bought)
    {
        // A bought card keeps showing but its button is disabled, so it cannot be bought twice.
        _boughtContainer.SetActive(bought);
        _offerPurchaseButton.interactable = !bought;

        //if is bought we turn off the ribbon and sale text
        if (bought)
        {
            _saleContainer.SetActive(false);
            _ribbonContainer.SetActive(false);

        }
    }

    /// <summary>
    /// Base offer Purchase
    /// </summary>
    protected virtual void processOfferPurchase()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
    }

    /// <summary>
    /// Give the staff reward in gacha scene
    /// </summary>
    /// <param name="newReward">reward to give</param>
    protected void giveStaffInGacha(RewardInstancesData newReward)
    {
        //This index has to be outside the function because we need it after
                int itemGivenIdx = -1;

        //We updated the players profile with the reward itself
        bool isDuplicatedReward = RecruitmentRewardFlowHandler.updateProfileWithRewards(
            newReward.Rewardid,
            newReward.Itemidarray,
            newReward.Itemtypeenumarray,
            newReward.Amountarray,
            false,
            out itemGivenIdx,
            GachaRank.NORMAL,
            Constants.REASON_STAFF_POPUPOFFER);


        //Go to with the new information
        StoreRecruitmentSceneModel model = new StoreRecruitmentSceneModel();
        // No store controller exists here; the gacha scene is reached from the offer popup.
        model.storeController = null;
        model.hospitalController = _popUpController.getHospitalController();
        model.rewardInstanceData = newReward;
        model.FromScoreScreen = true;
        model.isGachaPurchase = false;
        model.isDuplicatedReward = isDuplicatedReward;
        model.itemGivenIdx = itemGivenIdx;

        //We need to get that new scene added
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, model, false, false, false));

    }
}
