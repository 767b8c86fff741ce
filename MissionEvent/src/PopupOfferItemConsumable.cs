using I2.Loc;
using SelriNex.Unity.Core;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Consumable bundle card; the entry may grant a consumable, currency or a random gacha reward.
/// </summary>
public class PopupOfferItemConsumable : PopupOfferItem
{

    [Header("Consumable Specific Info")]
    [SerializeField] private Text _offerNameText;
    [SerializeField] private Image _offerImage;
    [SerializeField] private Text _offerDurationText;
    [SerializeField] private Image _offerDurationImage;
    [SerializeField] private GameObject _offerDurationContainer;
    [SerializeField] private Text _quantityValue;

    protected override void configureOfferData()
    {
        PopupOfferConsumableEntriesData consumableSpecificData;

        // If the entry is missing, cost stays at its default and the card shows no sale, ribbon or
        // bought state.
        if (Singleton<DataManager>.Instance.PopupOfferConsumableEntriesDataMap.TryGetValue(_offerId, out consumableSpecificData) == false)
        {
            GameLog.LogError("can't find consumable for offer " + _offerId);
            return;
        }

        configureSale(consumableSpecificData.Salevalue);
        configureRibbon(consumableSpecificData.Ribbontext);
        // Called before the price is read, so the ribbon and sale are hidden for bought items even
        // if later steps fail.
        setBoughtState(_bought);
        //GET prices
        Singleton<SlotManager>.Instance.getBundlePrice(consumableSpecificData.Slotid, out _cost, out _costType);

        //get data from consumable offer 
        _titleKey = consumableSpecificData.Titlekey;
        _amount = consumableSpecificData.Amount;
        _duration = consumableSpecificData.Duration;
        _effect = (int)consumableSpecificData.Effectamount;

        //get asset from bundle
        _offerAsyncLoader.LoadAssetIntoImage(_offerImage, consumableSpecificData.Iconname, consumableSpecificData.Iconbundle);

        //if the duration (or effect in healing carts) is greater than 0 we must show it
        if (_duration > 0)
        {
            //for consumables is takeing the itemSubType as the consumable type ID
            if (consumableSpecificData.POPUPOFFERTYPE == PopupOfferType.Consumable)
            {
                ConsumableType type = Constants.ParseEnum<ConsumableType>(consumableSpecificData.Itemtype);

                // For these two types the duration is in minutes. Example: 90 becomes a one hour
                // thirty minute time text.
                if (type == ConsumableType.Insurance || type == ConsumableType.Campaign)
                {
                    //We have to pass from minutes to hours and minutes
                    System.TimeSpan minutesTimeSpanDuration = new System.TimeSpan(0, _duration, 0);
                    Constants.formatTimeAndSetText(_offerDurationText, minutesTimeSpanDuration, false);
                }
                else
                {
                    _offerDurationText.text = _duration.ToString();
                }
            }

            //other we get the icon with the bool and the text with the duration
            else
            {
                _offerDurationText.text = _duration.ToString();
            }

            _offerDurationContainer.SetActive(true);
        }

        //if duration is not bigger than 0 means it is a healing cart consumable which has an effect instead a duration
        else if (_effect > 0)
        {
            _offerDurationText.text = _effect.ToString();
            _offerDurationContainer.SetActive(true);
        }

        //no duration or effect, so won't show anything 
        else
        {
            _offerDurationContainer.SetActive(false);
        }

        //All consumables from an offer will be from Consumable Type, never from other Popup Offer Types
        if (consumableSpecificData.POPUPOFFERTYPE == PopupOfferType.Consumable)
        {
            ConsumableType type = Constants.ParseEnum<ConsumableType>(consumableSpecificData.Itemtype);
            // ConsumableDescriptionIcons is indexed by the ConsumableType value, so the list must
            // follow the enum order.
            Sprite iconsprite = _popUpController.ConsumableDescriptionIcons[(int)type];

            if (iconsprite != null)
            {
                _offerDurationImage.gameObject.SetActive(true);
                _offerDurationImage.sprite = iconsprite;
            }
            else
            {
                _offerDurationImage.gameObject.SetActive(false);
            }
        }
    }

    protected override void showOffer()
    {
        base.showOffer();

        _offerNameText.text = ScriptLocalization.Get(_titleKey);
        // Example: an amount of 5 shows "x5".
        _quantityValue.text = "x" + Constants.GetCultureLocalizedAmount(_amount);
    }

    /// <summary>
    /// Process the offer purchase
    /// </summary>

    protected override void processOfferPurchase()
    {
        base.processOfferPurchase();

        PopupOfferConsumableEntriesData consumableSpecificData;

        // No purchase happens if the entry is missing, so nothing is charged.
        if (Singleton<DataManager>.Instance.PopupOfferConsumableEntriesDataMap.TryGetValue(_offerId, out consumableSpecificData) == false) {
            return;
        }

        // The purchase sound is played here again, after the base call already played it.
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
        //Buy the bundle
        Singleton<SlotManager>.Instance.buyBundle(consumableSpecificData.Slotid,
                                                    SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought,
                                                  Constants.SLOT_POPUPOFFER
                                                  );

        //We are basically giving what is specified in the offer,reachable from here
        if (consumableSpecificData.POPUPOFFERTYPE == PopupOfferType.Consumable)
        {
            ConsumableType type = Constants.ParseEnum<ConsumableType>(consumableSpecificData.Itemtype);

            //If it is a trainingCardBox must be delievered in gacha scene
            if (type == ConsumableType.TrainingCardBox )
            {
                RewardInstancesData trainingCardRewardInstance;
                // If that reward is missing, nothing is granted, but the bundle is still bought
                // and the card marked bought.
                if (Singleton<DataManager>.Instance.RewardInstancesData.TryGetValue(consumableSpecificData.Rewardid, out trainingCardRewardInstance))
                {
                    giveStaffInGacha(trainingCardRewardInstance);
                }
            }
            //For all the rest of consumables we just give the Consumable directly
            else
            {
                // The popup entry is copied into a store offer entry so the regular store flow can
                // grant it.
                StoreOfferConsumableEntriesData consumableDataEntry = new StoreOfferConsumableEntriesData ();

                consumableDataEntry.CONSUMABLETYPE = type;
                consumableDataEntry.Titlekey = consumableSpecificData.Titlekey;
                consumableDataEntry.Desckey = consumableSpecificData.Desckey;
                consumableDataEntry.Iconname = consumableSpecificData.Iconname;
                consumableDataEntry.Iconbundle = consumableSpecificData.Iconbundle;
                consumableDataEntry.Amount = consumableSpecificData.Amount;
                consumableDataEntry.Duration = consumableSpecificData.Duration;
                consumableDataEntry.Effectamount = consumableSpecificData.Effectamount;
                consumableDataEntry.Rewardid = consumableSpecificData.Rewardid;
                //the offerId is removed and I can use it as a fake flag in the flow
                consumableDataEntry.Offerid = string.Empty;

                //Give the consumable
                Singleton<ConsumableManager>.Instance.OnStoreOfferAccepted(consumableDataEntry, 
                                                                               true, 
                                                                               _popUpController.getSceneController(), 
                                                                           Constants.SLOT_POPUPOFFER, 
                                                                           SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought, 
                                                                           Constants.REASON_CONSUMABLE);
            }
        }
        else if (consumableSpecificData.POPUPOFFERTYPE == PopupOfferType.Cash)
        {
            CurrencyTypes type = Constants.ParseEnum<CurrencyTypes>(consumableSpecificData.Itemtype);

            Singleton<SlotManager>.Instance.giveCurrency(consumableSpecificData.Amount, type, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought,
                                                         Constants.SLOT_POPUPOFFER, true);
        }
        else if (consumableSpecificData.POPUPOFFERTYPE == PopupOfferType.Gacha)
        {
            StoreRecruitmentSceneModel storeModel;
            int itemGivenIdx = RecruitmentRewardFlowHandler.GiveRandomGachaReward(consumableSpecificData.Rewardid, _popUpController.getHospitalController(), out storeModel);

            GachaRank gachaBoxRank = Constants.ParseEnum<GachaRank>(consumableSpecificData.Itemtype);
            storeModel.gachaBoxRank = gachaBoxRank;

            // Unlike the staff path, this scene is added with the first flag set to true.
            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, storeModel, true, false, false));
        }

        // The card and profile are marked bought for every offer type, even one that matches no
        // branch.
        _bought = true;
        setBoughtState(_bought);

        _popUpController.consumableBought();

        //We save the result
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }
}
