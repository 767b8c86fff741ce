/*
 * Tracks the player's consumables, stored as descriptors in the local profile, and runs the timed
 * Insurance and Campaign effects. Init reads the saved descriptors at startup. Rewards enter
 * through onConsumableRewardReceived, which builds an offer record and passes it to
 * OnStoreOfferAccepted, the same path store purchases use. One-shot items (Hypothermy and the
 * three Energy types) only raise their collected count. Insurance and Campaign instead get an end
 * time, which is cached in a field that Update polls each frame to refresh a countdown label and
 * fire an end callback. Labels and callbacks are attached with RegisterUILabels and cleared with
 * UnregisterUILabels.
 */
using System;
using System.Linq;

using SelriNex.Unity.Helpers.PlayerData;

using UnityEngine;
using UnityEngine.UI;

public class ConsumableManager : Singleton<ConsumableManager>
{

    private Text _insuranceLabel;
    private Action _insuranceEndAction;
    private Text _campaignLabel;
    /// <summary>
    /// Public, unlike the insurance callback, so it can be set directly as well as through
    /// RegisterUILabels.
    /// </summary>
    public Action campaignEndAction;

    /// <summary>
    /// Effect end times as UTC file times (100-nanosecond ticks since 1601). 0 means not started in
    /// this session and -1 means seen expired. Only positive values count as active and are polled
    /// by Update.
    /// </summary>
    private long _endInsuranceEffect = 0;
    private long _endCampaignEffect = 0;

    /// <summary>
    /// Editable in the inspector. The default is red 1, green 0.93, blue 0.05, fully opaque, and it
    /// is exposed read-only through ReputationBoostTextColor.
    /// </summary>
    [SerializeField]
    private Color _reputationBoostTextColor = new Color(1, 0.93f, 0.05f, 1);

    public Color ReputationBoostTextColor
    {
        get
        {
            return _reputationBoostTextColor;
        }
    }

    public void Init()
    {
        // The list index is cast to ConsumableType, so the profile list must follow the enum's
        // order: entry 0 is treated as the enum value 0, entry 1 as value 1, and so on.
        int i = 0;
        foreach (ConsumableDescriptor desc in Singleton<ProfileManager>.Instance.LocalProfileData.ConsumablesList)
        {
            ConsumableType type = (ConsumableType)i;

            switch (type)
            {
                case ConsumableType.Hypothermy:
                    break;

                case ConsumableType.EnergyNormal:
                case ConsumableType.EnergySilver:
                case ConsumableType.EnergyGold:
                    //Initialize these consumables the amount of effect
                    InitializeEffectAmount(type, desc);
                    break;

                case ConsumableType.Insurance:
                case ConsumableType.Campaign:
                    // Restores the cached end time of an effect still running, or marks it spent
                    // if its end time has already passed.
                    CheckConsumableState(type, desc);
                    break;
            }

            GameLog.Log("Item " + (ConsumableType)i + " found: " + desc);
            i++;
        }
    }

    private void InitializeEffectAmount(ConsumableType type, ConsumableDescriptor desc)
    {
        // First throws InvalidOperationException when no config entry has this type, whereas
        // getConsumableRewardEffectAmount returns 0 in that case. The saved effect amount is
        // overwritten from config on every Init.
        StoreOfferConsumableEntriesData first = Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.Values.First(x => x.CONSUMABLETYPE == type);
        desc.effectAmountFloat = first.Effectamount;
    }

    public void RegisterUILabels(Text insuranceLabel, Action insuranceEndAction, Text campaignLabel, Action campaignEndAction)
    {
        _insuranceLabel = insuranceLabel;
        _insuranceEndAction = insuranceEndAction;
        _campaignLabel = campaignLabel;
        this.campaignEndAction = campaignEndAction;

    }

    public void UnregisterUILabels()
    {
        _insuranceLabel = null;
        _insuranceEndAction = null;
        _campaignLabel = null;
        this.campaignEndAction = null;
    }

    /// <summary>
    /// Turns a granted reward into an offer record so it follows the store purchase path, without
    /// the popup. For one-shot types, amount is the item count and the duration comes from config.
    /// For Insurance and Campaign, amount is reused as the effect length in minutes and exactly one
    /// unit is granted, so amount 30 gives a 30-minute effect.
    /// </summary>
    public void onConsumableRewardReceived(int amount, ConsumableType rewardType, string rewardLocationId = null, string rewardDetailsId = null)
    {
        StoreOfferConsumableEntriesData itemData = new StoreOfferConsumableEntriesData();
        itemData.CONSUMABLETYPE = rewardType;
        switch (rewardType)
        {
            case ConsumableType.Hypothermy:
            case ConsumableType.EnergyNormal:
            case ConsumableType.EnergySilver:
            case ConsumableType.EnergyGold:
                itemData.Amount = amount;
                itemData.Duration = getConsumableRewardDuration(itemData.CONSUMABLETYPE);
                break;

            case ConsumableType.Insurance:
            case ConsumableType.Campaign:
                itemData.Amount = 1;
                itemData.Duration = amount;
                break;
        }

        // Looked up for every type; it is 0 when config has no entry for the type.
        itemData.Effectamount = getConsumableRewardEffectAmount(itemData.CONSUMABLETYPE);

        OnStoreOfferAccepted(itemData, false, null, rewardLocationId, reason: PlayerDataUpdateReasons.Collection, reasonDetails: rewardDetailsId);
    }

    /// <summary>
    /// Applies a granted or bought consumable to the profile, then shows the reward popup only when
    /// fromStore is true. Location, reason and details are passed through to each profile update.
    /// </summary>
    public void OnStoreOfferAccepted(StoreOfferConsumableEntriesData itemData, bool fromStore, HospitalMainViewController hospitalController = null, string rewardLocationId = null, string reason = null, string reasonDetails = null)
    {
        long localTime;
        // The current time as a file time. For a newly started Insurance or Campaign effect it
        // becomes lastUsedFileTime.
        localTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();

        switch (itemData.CONSUMABLETYPE)
        {
            case ConsumableType.Hypothermy:
            case ConsumableType.EnergyNormal:
            case ConsumableType.EnergySilver:
            case ConsumableType.EnergyGold:
                ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(itemData.CONSUMABLETYPE);
                // One-shot items stack: Amount units are added, and the stored effect amount is
                // replaced by the record's.
                desc.collected += itemData.Amount;
                desc.effectAmountFloat = itemData.Effectamount;
                Singleton<ProfileManager>.Instance.LocalProfileData.SetConsumableDescriptor(itemData.CONSUMABLETYPE, desc, true, rewardLocationId, reason, reasonDetails);
                GameLog.Log("Adding item amount: " + itemData.CONSUMABLETYPE + ", " + desc.Amount());
                break;

            case ConsumableType.Insurance:
            case ConsumableType.Campaign:

                ConsumableDescriptor desc2 = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(itemData.CONSUMABLETYPE);

                DateTime endTime = new System.DateTime();

                // While an effect is still running, the new time is added to its current end
                // rather than to now, and the original start time is kept. For example, a
                // 30-minute offer bought at 9:40 onto an effect ending at 10:00 moves the end to
                // 10:30, not 10:10.
                if (desc2.Amount() > 0)
                {
                    localTime = desc2.lastUsedFileTime;
                    endTime = System.DateTime.FromFileTimeUtc(desc2.effectEndFileTime);
                    endTime = endTime.AddMinutes(itemData.Duration);
                }
                else
                {
                    endTime = Singleton<TimeManager>.Instance.CurrentTime.AddMinutes(itemData.Duration);
                }

                // Only one unit is counted per purchase, whatever itemData.Amount holds; the
                // purchased length is carried by the end time instead.
                desc2.collected += 1;
                desc2.effectAmountFloat = itemData.Effectamount;
                desc2.lastUsedFileTime = localTime;
                desc2.effectEndFileTime = endTime.ToFileTimeUtc();
                GameLog.Log("Setting consumable effect: " + itemData.CONSUMABLETYPE + ", endTime: " + endTime);
                Singleton<ProfileManager>.Instance.LocalProfileData.SetConsumableDescriptor(itemData.CONSUMABLETYPE, desc2, true, rewardLocationId, reason, reasonDetails);

                // Refreshes the cached end-time field, so Update starts or keeps polling this
                // effect.
                CheckConsumableState(itemData.CONSUMABLETYPE, desc2);

                break;

            case ConsumableType.TrainingCardBox:
                // With a reward id, every item of that reward instance is added to the slot
                // inventory. Item ids missing from the training config are skipped without a log.
                if (itemData.Rewardid != null)
                {
                    RewardInstancesData rewardInstance;
                    if (Singleton<DataManager>.Instance.RewardInstancesData.TryGetValue(itemData.Rewardid, out rewardInstance))
                    {
                        foreach (var trainingItemId in rewardInstance.Itemidarray)
                        {
                            TrainingCardEntriesData trainingItemEntry;
                            if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(trainingItemId, out trainingItemEntry))
                                Singleton<SlotManager>.Instance.changeInventory(
                                    trainingItemEntry.TRAININGITEMTYPES.ToString(),
                                    trainingItemEntry.Amount,
                                    reason: reason,
                                    location: rewardLocationId,
                                    reasonDetails: reasonDetails);
                        }
                    }
                }
                else
                {
                    TrainingCardEntriesData data;
                    // Without a reward id, Offerid is used as the training config key. The
                    // caller's reason and details are replaced here by fixed collection values.
                    if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(itemData.Offerid, out data))
                        Singleton<SlotManager>.Instance.changeInventory(data.TRAININGITEMTYPES.ToString(), data.Amount, reason: PlayerDataUpdateReasons.Collection, location: rewardLocationId, reasonDetails: Constants.REASON_REWARD_MISSION);
                }
                break;
        }

        if (fromStore)
        {
            var model = new StoreRewardPopUpModel();
            model.itemData = itemData;
            model.hospitalController = hospitalController;

            Singleton<PopUpManager>.Instance.ShowPopUp(model);
        }

    }

    /// <summary>
    /// Spends one unit of a one-shot consumable and returns the descriptor's remaining amount. It
    /// returns -1 when the type is timed or none is owned. Ownership is checked against the slot
    /// inventory count, not the descriptor.
    /// </summary>
    public int SetConsumableUse(ConsumableType type)
    {
        if (type == ConsumableType.EnergyNormal ||
            type == ConsumableType.EnergySilver ||
            type == ConsumableType.EnergyGold ||
            type == ConsumableType.Hypothermy
        )
        {
            ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(type);

            if (Singleton<SlotManager>.Instance.getItemAmount(type.ToString()) > 0)
            {
                desc.spent++;
                Singleton<ProfileManager>.Instance.LocalProfileData.SetConsumableDescriptor(type, desc, true, Constants.SLOT_CONSUMABLEUSE, Constants.SLOT_ITEMUSE, Constants.REASON_CONSUMABLE);
                return desc.Amount();
            }
            else
            {
                GameLog.LogError("Trying to spend a consumable without any instance! Type: " + type);
            }
        }
        else
        {
            GameLog.LogError("Trying to use a non one shot consumable! Type: " + type);
        }
        return -1;
    }

    /// <summary>
    /// Does nothing when the descriptor holds no units, so the field keeps its previous value.
    /// Otherwise the field gets the end time if it still lies ahead, or -1 if it has passed.
    /// </summary>
    private void CheckConsumableState(ConsumableType type, ConsumableDescriptor desc)
    {
        if (desc.Amount() > 0)
        {
            var timeToEnd = CheckConsumableCycle(type, desc.effectEndFileTime);

            switch (type)
            {
                case ConsumableType.Insurance:
                    _endInsuranceEffect = !timeToEnd ? -1 : desc.effectEndFileTime;
                    break;

                case ConsumableType.Campaign:
                    _endCampaignEffect = !timeToEnd ? -1 : desc.effectEndFileTime;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true while the end time is in the future. Once the end time has passed, the
    /// descriptor is fetched again from the profile, spent is set equal to collected, and the
    /// result is saved before returning false.
    /// </summary>
    private bool CheckConsumableCycle(ConsumableType type, long endInsuranceEffect)
    {
        var endTime = DateTime.FromFileTimeUtc(endInsuranceEffect);
        var now = Singleton<TimeManager>.Instance.CurrentTime;

        if (endTime < now)
        {

            ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(type);
            desc.spent = desc.collected;
            Singleton<ProfileManager>.Instance.LocalProfileData.SetConsumableDescriptor(type, desc, true, Constants.SLOT_CONSUMABLEUSE, Constants.SLOT_ITEMUSE, Constants.REASON_CONSUMABLE);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Unity calls this every frame. Each effect is polled only while its field is positive. On
    /// expiry the field is set to -1 before the callback runs, so the callback fires once per
    /// effect run.
    /// </summary>
    private void Update()
    {
        //Check listener
        if (_endInsuranceEffect > 0)
        {
            if (CheckConsumableCycle(ConsumableType.Insurance, _endInsuranceEffect))
            {
                //Check ui
                if (_insuranceLabel != null)
                {
                    // The countdown's parent object is hidden while the mission main scene is the
                    // last one on screen, and shown otherwise. SetActive is called only when
                    // activeInHierarchy differs from the wanted state.
                    bool isActive = (Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.MissionMainScene);
                    if (_insuranceLabel.transform.parent.gameObject.activeInHierarchy && isActive == true)
                    {
                        _insuranceLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else if (!_insuranceLabel.transform.parent.gameObject.activeInHierarchy && !isActive)
                    {
                        _insuranceLabel.transform.parent.gameObject.SetActive(true);
                    }

                    // The remaining time is the end time minus now, recomputed and written to the
                    // label every frame.
                    var remDate = DateTime.FromFileTimeUtc(_endInsuranceEffect) - Singleton<TimeManager>.Instance.CurrentTime;
                    Constants.formatTimeAndSetText(_insuranceLabel, remDate, true);
                }
            }
            else
            {
                GameLog.Log("Insurance effect is over!");
                _endInsuranceEffect = -1;
                if (_insuranceEndAction != null)
                {
                    _insuranceEndAction();
                }
            }
        }
        // Mirrors the insurance block for the campaign effect, using its own label and callback.
        if (_endCampaignEffect > 0)
        {
            if (CheckConsumableCycle(ConsumableType.Campaign, _endCampaignEffect))
            {
                //Check ui
                if (_campaignLabel != null)
                {
                    bool isActive = Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.MissionMainScene;
                    if (_campaignLabel.transform.parent.gameObject.activeInHierarchy && isActive == true)
                    {
                        _campaignLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else if (!_campaignLabel.transform.parent.gameObject.activeInHierarchy && !isActive)
                    {
                        _campaignLabel.transform.parent.gameObject.SetActive(true);
                    }

                    var remDate = System.DateTime.FromFileTimeUtc(_endCampaignEffect) - Singleton<TimeManager>.Instance.CurrentTime;
                    Constants.formatTimeAndSetText(_campaignLabel, remDate, true);
                }
            }
            else
            {
                GameLog.Log("Campaign effect is over!");
                _endCampaignEffect = -1;
                if (campaignEndAction != null)
                {
                    campaignEndAction();
                }
            }
        }
    }

    public bool IsInsuranceEffectActive()
    {
        // Both 0 (not started) and -1 (expired) read as inactive.
        return _endInsuranceEffect > 0;
    }

    public bool IsCampaignEffectActive()
    {
        return _endCampaignEffect > 0;
    }

    public int GetHypothermyItemAmount()
    {
        return Singleton<SlotManager>.Instance.getItemAmount(ConsumableType.Hypothermy.ToString());
    }

    public float GetCampaignEffectAmount()
    {
        ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(ConsumableType.Campaign);
        if (desc != null)
        {
            return desc.effectAmountFloat;
        }
        // 1 is returned when the profile has no campaign descriptor.
        return 1;
    }

    public int GetEnergyItemAmount(MissionRewardType missionRewardType)
    {
        // The silver and gold reward types map to their energy types; every other value falls back
        // to EnergyNormal.
        ConsumableType type = ConsumableType.EnergyNormal;
        if (missionRewardType == MissionRewardType.ConsumableEnergySilver)
            type = ConsumableType.EnergySilver;
        else if (missionRewardType == MissionRewardType.ConsumableEnergyGold)
            type = ConsumableType.EnergyGold;


        return GetEnergyItemAmount(type);
    }

    public int GetEnergyItemAmount(ConsumableType energyType)
    {
        // The descriptor only gates the lookup. The count comes from the slot inventory, and 0 is
        // returned when no descriptor exists.
        ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(energyType);
        if (desc != null)
        {
            return Singleton<SlotManager>.Instance.getItemAmount(energyType.ToString());
        }
        return 0;
    }

    public int GetEnergyItemAmountRecovered(ConsumableType energyType)
    {
        ConsumableDescriptor desc = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(energyType);
        if (desc != null)
        {
            // Mathf.RoundToInt rounds to the nearest integer, with halves going to the even one:
            // 3.6 gives 4 and 2.5 gives 2.
            return Mathf.RoundToInt(desc.effectAmountFloat);
        }
        return 0;
    }


    public int getConsumableRewardDuration(ConsumableType consumableType)
    {
        // Uses the first config entry of this type in the map's enumeration order, and returns 0
        // if there is none.
        StoreOfferConsumableEntriesData item = (from x in Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.Values where x.CONSUMABLETYPE == consumableType select x).FirstOrDefault<StoreOfferConsumableEntriesData>();
        if (item != null )
        {
            return item.Duration;
        }
        return 0;
    }

    public float getConsumableRewardEffectAmount(ConsumableType consumableType)
    {
        // Same lookup as the duration getter; 0 is returned when config has no entry for the type.
        StoreOfferConsumableEntriesData item = (from x in Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.Values where x.CONSUMABLETYPE == consumableType select x).FirstOrDefault<StoreOfferConsumableEntriesData>();
        if (item != null)
        {
            return item.Effectamount;
        }
        return 0;
    }
}
