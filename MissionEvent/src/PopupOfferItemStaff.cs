/*
 * Fills one staff card of the popup offer from the offer id that the base init sets.
 * configureOfferData looks up the staff offer entry and sets the sale, ribbon, duplicate marker,
 * bought state and price. It then reads the staff configuration to show the name, profession,
 * photo, rarity and stat levels. On purchase the card buys the slot bundle and builds a one-item
 * staff reward for giveStaffInGacha. It then marks itself bought, tells the controller and saves
 * the profile.
 */
using I2.Loc;
using SelriNex.Unity.Core;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;

public class PopupOfferItemStaff : PopupOfferItem
{

    [Header("Information displayed on card")]
    [SerializeField] private Image CharacterImg;
    [SerializeField] private Text Name;
    [SerializeField] private Text Profession;
    [SerializeField] private Text SkillTextValue;
    [SerializeField] private Text EmpathyTextValue;
    [SerializeField] private Text SkillBoostValue;
    [SerializeField] private Text EmpathyBoostValue;
    [SerializeField] private Text EnergyTextValue;

    /// <summary>
    /// Shown when the local profile already holds a staff of this type; hidden again once the offer
    /// is bought.
    /// </summary>
    [SerializeField] protected GameObject _duplicatedContainer;
    /// <summary>
    /// Receives a trigger named after the staff rank enum value.
    /// </summary>
    [SerializeField] protected Animator _rarityAnimator;

    private string _staffId;
    private ProfileStaffData _profileData;
    private StaffDataEntriesData _staffDataEntry;


    protected override void configureOfferData() {

        PopupOfferStaffEntriesData offerStaffDataEntry;

        if (Singleton<DataManager>.Instance.PopupOfferStaffEntriesDataMap.TryGetValue(_offerId, out offerStaffDataEntry) == false)
        {
            // Returning here skips all later setup, but the base init still calls showOffer with
            // whatever _cost and _costType already hold.
            GameLog.LogError("can't find staff for offer " + _offerId);
            return;
        }

        configureSale(offerStaffDataEntry.Salevalue);
        configureRibbon(offerStaffDataEntry.Ribbontext);
        _staffId = offerStaffDataEntry.Staffid;
        // Set before setBoughtState so that the override can hide the duplicate marker again when
        // the offer is already bought.
        _duplicatedContainer.SetActive(Singleton<ProfileManager>.Instance.LocalProfileData.hasStaffProfileDataByType(_staffId));

        // Must follow configureSale and configureRibbon, because a bought state hides the sale and
        // ribbon containers those calls may have just turned on.
        setBoughtState(_bought);

        //GET prices
        Singleton<SlotManager>.Instance.getBundlePrice(offerStaffDataEntry.Slotid, out _cost, out _costType);

        //get data from profile
        _profileData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(_staffId);

        if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(_staffId, out _staffDataEntry) == false)
        {
            // The price is already fetched at this point, so only the card texts, photo and rarity
            // stay unset.
            GameLog.LogError("can't find staff data " + _staffId + " for the offer" +_offerId);
            return;
        }

        //name
        Name.text = I2.Loc.ScriptLocalization.Get(_staffDataEntry.Namelocalizedkey);
        // job
        Profession.text = I2.Loc.ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(_staffDataEntry.STAFFCATEGORY));

        //set image
        string photoName = _staffDataEntry.Photoassetname;
        string photoBundle = _staffDataEntry.Photoassetabpackage;
        _offerAsyncLoader.LoadAssetIntoImage(CharacterImg, photoName, photoBundle);

        //Rare type
        _rarityAnimator.SetTrigger(_staffDataEntry.STAFFRANK.ToString());

        // Required as out arguments; only the returned level is used here.
        float currentLevelTime = 0f;
        float timeForNextLevel = 0f;
        float trainingStat = _staffDataEntry.Dedication;
        int currentStatLevel = Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType(_staffDataEntry, TrainingItemTypes.Dedication,
                                                                                                     trainingStat, out currentLevelTime, out timeForNextLevel);

        float staffTrainingStatBoost = Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_staffId, TrainingItemTypes.Dedication, currentStatLevel);

        // Rounded up for display, e.g. a base of 10 and a boost of 2.5 give 13, shown as a full
        // "13/13".
        int _currentStaffEnergy = (int)Mathf.Ceil(_staffDataEntry.Energybase + staffTrainingStatBoost);
        EnergyTextValue.text = _currentStaffEnergy + "/" + _currentStaffEnergy;

        // The same variables are reused in turn for dedication, skill and empathy.
        trainingStat = _staffDataEntry.Skill;
        currentStatLevel = Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType(_staffDataEntry, TrainingItemTypes.Skill,
                                                                                                  trainingStat, out currentLevelTime, out timeForNextLevel);

        staffTrainingStatBoost = Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_staffId, TrainingItemTypes.Skill, currentStatLevel);

        //Normal Stats
        SkillTextValue.text = ScriptLocalization.Get("General/LVL_Label") + currentStatLevel.ToString();
        // Turns the boost fraction into a percentage, e.g. 0.15 gives "15%".
        staffTrainingStatBoost = staffTrainingStatBoost * 100;
        SkillBoostValue.text = staffTrainingStatBoost.ToString() + "%";

        trainingStat = _staffDataEntry.Empathy;
        currentStatLevel = Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType(_staffDataEntry, TrainingItemTypes.Empathy,
                                                                                                  trainingStat, out currentLevelTime, out timeForNextLevel);

        staffTrainingStatBoost = Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_staffId, TrainingItemTypes.Empathy, currentStatLevel);

        EmpathyTextValue.text = ScriptLocalization.Get("General/LVL_Label") + currentStatLevel.ToString();
        staffTrainingStatBoost = staffTrainingStatBoost * 100;
        EmpathyBoostValue.text = staffTrainingStatBoost.ToString() + "%";

    }

    /// <summary>
    /// Process the offer purchase
    /// </summary>
    protected override void processOfferPurchase()
    {
        base.processOfferPurchase();

        PopupOfferStaffEntriesData offerStaffDataEntry;
        if (Singleton<DataManager>.Instance.PopupOfferStaffEntriesDataMap.TryGetValue(_offerId, out offerStaffDataEntry) == false)
        {
            // With no entry nothing is bought or marked; only the base sound has played.
            return;
        }

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
        //Buy the bundle
        Singleton<SlotManager>.Instance.buyBundle(offerStaffDataEntry.Slotid,
                                                   SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought,
                                                  Constants.SLOT_POPUPOFFER
                                                 );

        //We are basically giving a gacha box with the staff,
        RewardInstancesData newReward = new RewardInstancesData();
        // The three arrays are parallel by index, and here they describe one staff card of amount
        // 1.
        newReward.Rewardid = "PopupOffer";
        newReward.Itemidarray = new string[1];
        newReward.Itemidarray[0] = offerStaffDataEntry.Staffid;
        newReward.Itemtypeenumarray = new string[1];
        newReward.Itemtypeenumarray[0] = ItemTypeEnum.StaffCard.ToString();
        newReward.Amountarray = new int[1];
        newReward.Amountarray[0] = 1;

        // Updates the profile with the staff and opens the gacha scene to present it.
        giveStaffInGacha(newReward);

        _bought = true;
        setBoughtState(_bought);

        // Sets the bought flag on the shared profile offer data, which the SaveProfile call below
        // stores.
        _popUpController.staffBought();

        //We save the result
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    protected override void setBoughtState(bool bought)
    {
        base.setBoughtState(bought);
        if (bought == true)
        {
            // The marker is only hidden here; passing false does not show it again.
            _duplicatedContainer.SetActive(false);
        }
    }
}
