/*
 * Fills an offer row from the consumable store-offer table. Rows whose player level or main
 * narrative thread is below the entry's minimum are hidden. The price and currency come from the
 * slot bundle, and the duration and effect rows show only when positive, using an icon picked by
 * consumable type. The row is highlighted when the current narrative thread is in the entry's
 * highlight list. A purchase buys the bundle, grants the consumable through the consumable
 * manager, and saves the profile.
 */
using UnityEngine;

public class StoreOfferPopUpItemConsumable : StoreOfferPopUpItem
{
    private ConsumableType _consumableType;
    /// <summary>
    /// The cast gives null when the owner is not a StoreOfferPopUpController.
    /// </summary>
    private StoreOfferPopUpController PopUpController { get { return _popUpController as StoreOfferPopUpController; } }

    protected override void configureOfferData()
    {
        // Returning here leaves every offer field at its default, which showOffer then displays.
        if (!gameObject.activeInHierarchy)
        {
            // Failsafe: Do not load data in non Active GameObjects.
            return;
        }

        StoreOfferConsumableEntriesData offerEntryData;
        // If the offer id is not in the table, nothing is loaded and the fields keep their
        // defaults.
        if (Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.TryGetValue(_offerId, out offerEntryData))
        {
            // Check if this item can be offered for sell yet
            if (Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level < offerEntryData.Reputationminumum
                || Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread < offerEntryData.Missionidminimum)
            {
                // Hide item
                _offerContainer.SetActive(false);
                // Returning here also skips the owned-amount update.
                return;
            }

            // Both the price and its currency come from the bundle for the entry's slot, not from
            // the offer entry itself.
            Singleton<SlotManager>.Instance.getBundlePrice(offerEntryData.Slotid, out _cost, out _costType);
            _titleKey = offerEntryData.Titlekey;
            _amount = offerEntryData.Amount;
            _duration = offerEntryData.Duration;
            _effectAmount = offerEntryData.Effectamount;

            _offerAsyncLoader.LoadAssetIntoImage(_offerImage, offerEntryData.Iconname, offerEntryData.Iconbundle);

            if (_offerDurationContainer != null)
            {
                // A duration of zero or less hides the whole duration row.
                if (_duration > 0)
                {
                    _offerDurationText.text = _duration.ToString();
                    // The icon list must have an entry for every consumable type index. A null
                    // entry keeps the sprite already on the image.
                    Sprite imageToUse = PopUpController.ConsumableDescriptionIcons[(int)offerEntryData.CONSUMABLETYPE];

                    if (imageToUse != null)
                    {
                        _offerDurationImage.sprite = imageToUse;
                    }
                    _offerDurationContainer.SetActive(true);
                }
                else
                {
                    _offerDurationContainer.SetActive(false);
                }
            }

            if (_offerEffectAmountContainer != null)
            {
                // An effect amount of zero or less hides the effect row.
                if (_effectAmount > 0)
                {
                    _offerEffectAmountText.text = _effectAmount.ToString();
                    Sprite imageToUse = PopUpController.ConsumableDescriptionIcons[(int)offerEntryData.CONSUMABLETYPE];

                    if (imageToUse != null)
                    {
                        _offerEffectAmountImage.sprite = imageToUse;
                    }
                    _offerEffectAmountContainer.SetActive(true);
                }
                else
                {
                    _offerEffectAmountContainer.SetActive(false);
                }
            }

            System.Collections.Generic.List<int> purchaseOnMissionList = new System.Collections.Generic.List<int>(offerEntryData.Ftuemissionstohighlight);

            // The highlight is only ever turned on here, and it is applied later by showOffer.
            if (purchaseOnMissionList.Contains(Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread))
            {
                _isHighlighted = true;
            }

            // Must be set before updateCurrentOwnedAmount, which reads it.
            _consumableType = offerEntryData.CONSUMABLETYPE;
            updateCurrentOwnedAmount();
        }
    }

    protected override void updateCurrentOwnedAmount()
    {
        int currentConsumableAmount = Singleton<ConsumableManager>.Instance.GetEnergyItemAmount(_consumableType);
        // Every item writes to the same controller label, so the last item to configure or update
        // decides the amount shown.
        PopUpController.setOfferCurrentAmountOwned(currentConsumableAmount);
    }

    protected override void processOfferPurchase()
    {
        base.processOfferPurchase();

        StoreOfferConsumableEntriesData offerEntryData;
        // The entry is looked up again by id. A missing id makes the click play only the purchase
        // sound.
        if (Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.TryGetValue(_offerId, out offerEntryData))
        {
            // The bundle is bought first, then the consumable is granted, and the profile is saved
            // only after both.
            Singleton<SlotManager>.Instance.buyBundle(offerEntryData.Slotid, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STAFFSCREEN);

            Singleton<ConsumableManager>.Instance.OnStoreOfferAccepted(offerEntryData, true, PopUpController.getSceneController(), Constants.SLOT_STORE, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought, Constants.REASON_CONSUMABLE);

            Singleton<ProfileManager>.Instance.SaveProfile();
        }
    }
}
