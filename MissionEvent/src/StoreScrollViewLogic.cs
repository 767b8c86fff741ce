/*
 * Builds and drives one store tab's list of offers, for the tab type set in the inspector. On its
 * first call, Init creates one offer element per data entry; later calls only reset the elements'
 * states. For the Consumables, Recruitment and Currencies tabs, Init also checks the server
 * connection every time. Offer elements report clicks through OnOfferClick and OnAcceptOfferClick,
 * which look the entry up in this tab's data tables and carry out the purchase or selection. A
 * gacha purchase ends by loading the gacha scene with a model that describes the reward.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Fabric.Crashlytics;
using SelriNex.Unity.Helpers.PlayerData;

public class StoreScrollViewLogic : MonoBehaviour
{
    /// <summary>
    /// Selects which offers SetOffersRoutine builds and which branch OnAcceptOfferClick takes.
    /// </summary>
    [SerializeField]
    StoreTabsType _viewType;

    [SerializeField]
    Transform _offersParentObject;

    /// <summary>
    /// Prefab cloned once per offer under _offersParentObject; it must carry a StoreOfferLogic
    /// component.
    /// </summary>
    [SerializeField]
    GameObject _offerElementObject;

    StoreSceneModel _storeModel;

    StoreContentLogic _contentLogic;

    public StoreContentLogic ContentLogic
    {
        get { return _contentLogic; }
    }

    public Sprite hardCurrencySprite;

    public Sprite softCurrencySprite;

    /// <summary>
    /// Picks a reward index by weight for each gacha purchase.
    /// </summary>
    GachaWeightedListLogic _gachaWeightLogic = new GachaWeightedListLogic();

    /// <summary>
    /// Set after the first SetOffersRoutine run; later Init calls only reset the existing elements.
    /// </summary>
    bool _isInitialized;

    //Ftue
    public GeneralDataData FtueFirstFreeConsumable;

    /// <summary>
    /// Each FTUE entry pairs a main narrative thread value (Intvalue) with a ConsumableType name
    /// (Stringvalue). While the profile is on that thread, that consumable is granted without
    /// buyBundle.
    /// </summary>
    public GeneralDataData FtueSecondFreeConsumable;

    const string c_ResearchDepartmentMissionId = "ResearchDepartment01";
    /// <summary>
    /// Offer elements in display order; DepartmentSortByPrerequisites reorders both this list and
    /// the sibling indices.
    /// </summary>
    List<StoreOfferLogic> _offerElementsList = new List<StoreOfferLogic>();

    public IEnumerator Init(StoreSceneModel model, StoreContentLogic contentLogic)
    {
        // Started without waiting, on every Init call, first or not, so the connection check runs
        // alongside the offer build.
        if (_viewType == StoreTabsType.Consumables || _viewType == StoreTabsType.Recruitment || _viewType == StoreTabsType.Currencies)
        {
            StartCoroutine(CheckNetworkConnectionRoutine());
        }

        if (!_isInitialized)
        {
            _storeModel = model;

            _contentLogic = contentLogic;

            // Waits for this routine, but not for the per-offer Init coroutines that it starts.
            yield return StartCoroutine(SetOffersRoutine(_viewType));

            _isInitialized = true;
        }
        else
        {
            // Passing true also hides the info button of each element that gets reset.
            ResetElementsOffers(true);
        }
        yield break;
    }

    IEnumerator SetOffersRoutine(StoreTabsType tabsType)
    {
        //Offers are already sorted in the editor
        switch (tabsType)
        {
            case StoreTabsType.Departments:
                // The data order is replaced by the prerequisite sort below.
                List<string> Departmentslist = new List<string>(Singleton<DataManager>.Instance.StoreOfferDepartmentsEntriesDataMap.Keys);

                int inc = 0;
                foreach (string offerKey in Departmentslist)
                {
                    GameObject storeOfferGameObject = null;
                    StoreOfferLogic storeOfferLogic = null;

                    // Creates a new element while fewer exist than department keys, and otherwise
                    // reuses the element at the same position, so a repeat pass doesn't add
                    // duplicates.
                    if (_offerElementsList.Count < Departmentslist.Count)
                    {
                        storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                        storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                        _offerElementsList.Add(storeOfferLogic);
                    }
                    else
                    {
                        storeOfferLogic = _offerElementsList[inc];
                    }
                    StartCoroutine(storeOfferLogic.Init(tabsType, offerKey, this));

                    inc++;
                }
                //Sort by department priority
                DepartmentSortByPrerequisites();
                break;
            case StoreTabsType.Consumables:

                // One element per id in the constant list, in that list's order.
                foreach (string idOffer in Constants.CONSUMABLE_OFFERS_IN_STORE)
                {
                    GameObject storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                    StoreOfferLogic storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                    _offerElementsList.Add(storeOfferLogic);
                    StartCoroutine(storeOfferLogic.Init(tabsType, idOffer, this));
                }
                break;
            case StoreTabsType.Recruitment:

                List<GachaBoxesData> unsortedGachas = new List<GachaBoxesData>();

                // Copies every gacha box into a list before sorting, so the data dictionary's
                // order doesn't decide the display order.
                foreach (GachaBoxesData gachaData in Singleton<DataManager>.Instance.GachaBoxesData.Values)
                {
                    unsortedGachas.Add(gachaData);
                }

                // Sorts by ascending Priority, so a box with Priority 1 comes before one with
                // Priority 3. Equal priorities compare as 0, and List.Sort isn't stable, so their
                // order can vary.
                unsortedGachas.Sort(delegate (GachaBoxesData x, GachaBoxesData y)
                {
                    if (x.Priority < y.Priority)
                    {
                        return -1;
                    }
                    else if (x.Priority == y.Priority)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                );

                foreach (GachaBoxesData sortedGacha in unsortedGachas)
                {
                    //path exists to gacha item in profile if max progression grade has been reached
                    if (!Singleton<ProfileManager>.Instance.LocalProfileData.IsGachaBoxMaxProgressionReached(sortedGacha.Gachaboxid))
                    {
                        // Boxes whose progression has reached the maximum get no element at all.
                        GameObject storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                        StoreOfferLogic storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                        _offerElementsList.Add(storeOfferLogic);
                        StartCoroutine(storeOfferLogic.Init(tabsType, sortedGacha.Gachaboxid, this));
                    }
                }
                break;
            case StoreTabsType.Upgrades:

                // The game data holds no upgrade offers, so this tab stays empty.
                foreach (string offerKey in Enumerable.Empty<string>())
                {
                    GameObject storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                    StoreOfferLogic storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                    _offerElementsList.Add(storeOfferLogic);
                    StartCoroutine(storeOfferLogic.Init(tabsType, offerKey, this));
                }
                break;
                // The ads offer is already part of this view's hierarchy rather than cloned, so it
                // is initialized with a null key.
                case StoreTabsType.Currencies:

                    // The ads offer the view holds gets the view, for its reward effect.
                    GetComponentInChildren<StoreAdsOfferLogic>().Init(tabsType, null, this);

                    // One element per offer: the soft currency offers, then the IAP offers the
                    // profile can still buy.
                    foreach(string offerKey in Singleton<DataManager>.Instance.StoreOfferCurrencyEntriesDataMap.Keys.Concat(Singleton<DataManager>.Instance.StoreOfferCurrencyIAPEntriesDataMap.Where(iap => Singleton<ProfileManager>.Instance.LocalProfileData.canOfferIapProduct(iap.Value)).Select(iap => iap.Key))) {
                        // IAP offers the profile can't buy are filtered out before any element is
                        // made, so they never appear.
                        GameObject storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                        StoreOfferLogic storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                        _offerElementsList.Add(storeOfferLogic);
                        StartCoroutine(storeOfferLogic.Init(tabsType, offerKey, this));
                    }
                    break;
            default:

                // Any other tab type is handled as Upgrades, which has no offers.
                foreach (string offerKey in Enumerable.Empty<string>())
                {
                    GameObject storeOfferGameObject = Instantiate(_offerElementObject, _offersParentObject);
                    StoreOfferLogic storeOfferLogic = storeOfferGameObject.GetComponent<StoreOfferLogic>();
                    _offerElementsList.Add(storeOfferLogic);
                    StartCoroutine(storeOfferLogic.Init(tabsType, offerKey, this));
                }

                break;
        }
        yield break;
    }

    /// <summary>
    /// Puts available offers first, then offers lacking reputation, then offers at their stock cap,
    /// each group cheapest first. Example: A available cost 50, B reputation-blocked cost 10, C
    /// stock-capped cost 5 and D available cost 20 sort as D, A, B, C.
    /// </summary>
    void DepartmentSortByPrerequisites()
    {
        Dictionary<StoreOfferLogic, DepartmentOfferSortData> departmentOfferData =
            new Dictionary<StoreOfferLogic, DepartmentOfferSortData>();

        // Snapshots cost and block state before sorting, so the comparer reads fixed values rather
        // than the live offer state.
        foreach (StoreOfferLogic offer in _offerElementsList)
        {
            DepartmentOfferSortData sortData = new DepartmentOfferSortData();
            sortData.cost = offer.Cost;
            sortData.reputationCap = offer.ReputationCap;
            sortData.isBlocked = false;
            // Only these two states count as blocked; every other state sorts with the available
            // offers.
            if (offer.OfferState == StoreOfferState.StockCapReached || offer.OfferState == StoreOfferState.NotReputationEnough)
            {
                sortData.isBlocked = true;
                sortData.blockReason = offer.OfferState;
            }
            departmentOfferData.Add(offer, sortData);
        }

        _offerElementsList.Sort(delegate (StoreOfferLogic x, StoreOfferLogic y)
        {
            DepartmentOfferSortData xSortData = departmentOfferData[x];
            DepartmentOfferSortData ySortData = departmentOfferData[y];

            //blocked = 1, unblocked = -1
            if (xSortData.isBlocked != ySortData.isBlocked)
            {
                if (xSortData.isBlocked)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            if (xSortData.isBlocked)
            {
                //Sort by block reason
                //NotReputationEnough = -1
                //StockCapReached = 1
                if (xSortData.blockReason != ySortData.blockReason)
                {
                    // Among blocked offers, NotReputationEnough comes before StockCapReached.
                    if (xSortData.blockReason == StoreOfferState.StockCapReached)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }

                }
                else
                {
                    //Sort by cheaper
                    //cheaper = -1...more = 1
                    if (xSortData.cost == ySortData.cost)
                    {
                        return 0;
                    }
                    else if (xSortData.cost < ySortData.cost)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                //Sort by cheaper
                //cheaper = -1...more = 1
                if (xSortData.cost == ySortData.cost)
                {
                    return 0;
                }
                else if (xSortData.cost < ySortData.cost)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        });

        //re-position

        int index = 0;
        // Sets the sibling order under the parent to match the sorted list, so the on-screen order
        // follows it.
        foreach (StoreOfferLogic offer in _offerElementsList)
        {
            offer.transform.SetSiblingIndex(index);
            index++;
        }
    }

    /// <summary>
    /// Shows the loading overlay while the connection test runs and hides it afterwards, whether or
    /// not the offline popup was shown.
    /// </summary>
    IEnumerator CheckNetworkConnectionRoutine()
    {
        //ask for loading overlay
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();

        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());

        // When offline, Decline closes the popup and leaves the store through
        // OnBackTransitionFromOffer, and Reconnect makes a reward video request.
        if (Singleton<WebRequestManager>.Instance.ServerIsOffline)
        {
            InternetNotConnectedPopUpModel sceneModel = new InternetNotConnectedPopUpModel();
            sceneModel.popUpIndex = PopUpSceneIndex.InternetNotDetectedPopUp;
            sceneModel.onDeclineAction = delegate
            {
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
                _storeModel.storeController.OnBackTransitionFromOffer();
            };
            sceneModel.onReconnectAction = delegate
            {
                SelriNex.Unity.Spil.Instance.RequestRewardVideo(null, null);
            };
            Singleton<PopUpManager>.Instance.ShowPopUp(sceneModel);
        }

        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    /// <summary>
    /// Only the hospital HUD gets a refresh; when the store isn't over the hospital, this does
    /// nothing.
    /// </summary>
    public void refreshSpecialOfferButtons() {
        if (IsStoreInHospital()) {
            _storeModel.hospitalController.HudLogic.refreshSpecialOfferButtonState();
        }
    }


    /// <summary>
    /// Clicking one offer resets every other unblocked offer and leaves the clicked one as it is.
    /// </summary>
    public void OnOfferClick(StoreOfferLogic offerSelected)
    {
        //reset offers selections
        ResetElementsOffers(false, offerSelected);
    }

    /// <summary>
    /// Leaves blocked offers and offerToSkip unchanged.
    /// </summary>
    void ResetElementsOffers(bool generalReset, StoreOfferLogic offerToSkip = null)
    {
        foreach (StoreOfferLogic offerElement in _offerElementsList)
        {
            if(offerToSkip == offerElement)
            {
                continue;
            }

            //Blocked offers don't need state changes
            if (offerElement.OfferState == StoreOfferState.NotReputationEnough
                || offerElement.OfferState == StoreOfferState.StockCapReached)
            {
                continue;
            }

            offerElement.ResetOfferInformation();
            if (generalReset)
            {
                offerElement.HideInfoButton();
            }
        }
    }

    public void OnAcceptOfferClick(string entry, Int32 cost, RectTransform rectTransform)
    {

        // Records context for crash reports before any purchase step runs.
        Crashlytics.SetKeyValue("Event", "StoreScrollViewLogic");
        Crashlytics.SetKeyValue("PlayerLevel", Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level.ToString());
        Crashlytics.SetKeyValue("Entry", entry);
        Crashlytics.SetKeyValue("Cost", cost.ToString());

        GameLog.Log("Click on offer id " + entry + ", tab " + _viewType.ToString());

        // Tabs stay disabled during the purchase and are re-enabled at the end of this method when
        // needsEnableButton is set.
        _contentLogic.ToggleTabs(false);

        bool needsEnableButton = true;

        switch (_viewType)
        {
            case StoreTabsType.Departments:
                // Department offers only work over the hospital view; this return skips the
                // analytics event and the tab re-enable further down.
                if (_storeModel.hospitalController == null)
                {
                    //crash
                    GameLog.LogError("Store Model doesn't have a reference to scene controller!!");
                    return;
                }

                StoreOfferDepartmentsEntriesData storeOfferDepartmentsEntriesData;
                if (Singleton<DataManager>.Instance.StoreOfferDepartmentsEntriesDataMap.TryGetValue(entry, out storeOfferDepartmentsEntriesData))
                {
                    // Puts the hospital into selection state for the offer's department type, then
                    // leaves the store; because of that state, the back path plays no sound.
                    _storeModel.hospitalController.SetSelectionState(storeOfferDepartmentsEntriesData.DEPARTMENTTYPE);
                    _contentLogic.SceneController.OnBackTransitionFromOffer();
                }
                break;
            case StoreTabsType.Consumables:

                StoreOfferConsumableEntriesData storeOfferConsumableEntriesData;
                // An entry missing from the consumable table is handled as a currency offer
                // instead.
                if (Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.TryGetValue(entry, out storeOfferConsumableEntriesData))
                {
                    //Check for ftue
                    if(FtueFirstFreeConsumable != null && FtueSecondFreeConsumable != null)
                    {
                        Int32 mainNarrativeThread = Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread;
                        string type = string.Empty;

                        if(FtueFirstFreeConsumable.Intvalue == mainNarrativeThread)
                        {
                            type = FtueFirstFreeConsumable.Stringvalue;
                        }
                        else if(FtueSecondFreeConsumable.Intvalue == mainNarrativeThread)
                        {
                            type = FtueSecondFreeConsumable.Stringvalue;
                        }

                        if(!string.IsNullOrEmpty(type))
                        {
                            try
                            {
                                // Enum.Parse throws on a name that isn't a ConsumableType member;
                                // the error is caught and logged, and the paid purchase below
                                // runs.
                                ConsumableType consumableType = (ConsumableType)Enum.Parse(typeof(ConsumableType), type);
                                if (consumableType == storeOfferConsumableEntriesData.CONSUMABLETYPE)
                                {
                                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
                                    Singleton<ConsumableManager>.Instance.OnStoreOfferAccepted(
                                        storeOfferConsumableEntriesData,
                                        true,
                                        _storeModel.hospitalController,
                                        Constants.SLOT_STORE,
                                        PlayerDataUpdateReasons.ItemBought, Constants.REASON_CONSUMABLE);
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                GameLog.LogError("Invalid ConsumableType in General Data!!!" + e);
                            }
                        }

                    }

                    // Paid path: buyBundle runs on the offer's slot, then the consumable is
                    // granted.
                    Singleton<SlotManager>.Instance.buyBundle(storeOfferConsumableEntriesData.Slotid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);
                    Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
                    Singleton<ConsumableManager>.Instance.OnStoreOfferAccepted(
                        storeOfferConsumableEntriesData,
                        true,
                        _storeModel.hospitalController,
                        Constants.SLOT_STORE,
                        PlayerDataUpdateReasons.ItemBought, Constants.REASON_CONSUMABLE);
                    _contentLogic.ToggleTabs(true);
                    Singleton<ProfileManager>.Instance.SaveProfile();
                }else{
                    onAcceptOfferClickCurrency(entry, cost, rectTransform, needsEnableButton);
                }
                break;
            case StoreTabsType.Recruitment:

                string exceptionMsg = string.Empty;

                //Verify Ids in Data
                GachaBoxesData gachaBoxData;
                // A failed lookup anywhere along the gacha chain sets exceptionMsg, which is
                // logged after the chain, and in that case nothing is bought.
                if (Singleton<DataManager>.Instance.GachaBoxesData.TryGetValue(entry, out gachaBoxData))
                {
                    //grab reward
                    Int32 currentBoxProgress = Singleton<ProfileManager>.Instance.LocalProfileData.GetGachaBoxCurrentProgression(gachaBoxData.Gachaboxid);
                    Crashlytics.SetKeyValue("currentBoxProgress", currentBoxProgress.ToString());
                    Crashlytics.SetKeyValue("gachaBoxData.Gachaentrydataarray.Length", gachaBoxData.Gachaentrydataarray != null ? gachaBoxData.Gachaentrydataarray.Length.ToString() : "null");
                    // The progression value indexes the entry array; a repeatable box bought again
                    // from the open card stays on its last entry.
                    string gachaEntryName = gachaBoxData.Gachaentrydataarray[gachaBoxData.REPEATEABLEGACHABOX == RepeateableGachaBox.YES ? Math.Min(currentBoxProgress, gachaBoxData.Gachaentrydataarray.Length - 1) : currentBoxProgress];

                    // gachaEntryName came from the progression index. Example: a repeatable box
                    // with 3 entries at progression 5 reads index 2, while a non-repeatable box at
                    // progression 1 reads index 1.
                    GachaInstancesData gachaEntry;
                    if (Singleton<DataManager>.Instance.GachaInstancesData.TryGetValue(gachaEntryName, out gachaEntry))
                    {
                        // Weighted pick within this entry; the index selects the reward id in
                        // Rewardidlist.
                        int rewardItemIdx = _gachaWeightLogic.GetGachaIndexByWeight(gachaEntry);
                        Crashlytics.SetKeyValue("gachaEntry.Rewardidlist.Length", gachaEntry.Rewardidlist != null ? gachaEntry.Rewardidlist.Length.ToString() : "null");
                        Crashlytics.SetKeyValue("rewardItemIdx", rewardItemIdx.ToString());
                        RewardInstancesData rewardData;
                        if (Singleton<DataManager>.Instance.RewardInstancesData.TryGetValue(gachaEntry.Rewardidlist[rewardItemIdx], out rewardData))
                        {

                            // The box slot is bought only after the reward data has resolved.
                            Singleton<SlotManager>.Instance.buyBundle(
                                gachaBoxData.Slotid,
                                PlayerDataUpdateReasons.ItemBought,
                                Constants.SLOT_STORE);

                            onGachaBoxPurchaseSucess(
                                entry,
                                gachaBoxData,
                                gachaEntryName,
                                gachaEntry,
                                rewardData,
                                rewardItemIdx);
                        }
                        else
                        {
                            exceptionMsg = "Missing " + gachaEntry.Rewardidlist[rewardItemIdx] + " in RewardInstancesData";
                        }
                    }
                    else
                    {
                        exceptionMsg = "Missing " + gachaEntryName + " in GachaInstancesData";
                    }
                }
                else
                {
                    exceptionMsg = "Missing " + entry + " in GachaBoxesData";
                }
                if (!string.IsNullOrEmpty(exceptionMsg))
                {
                    GameLog.LogError("Error in Gacha AcceptOffer logic! " + exceptionMsg);
                }

                break;
            case StoreTabsType.Currencies:
                // Shares the path used by consumable entries that have no consumable data.
                onAcceptOfferClickCurrency(entry, cost, rectTransform, needsEnableButton);
                break;
            default:
                break;
        }

        // Sends one analytics UI event per tab type.
        string analyticsString = string.Empty;
        switch (_viewType)
        {
            case StoreTabsType.Departments:
                analyticsString = "STDP_002";
                break;
            case StoreTabsType.Consumables:
                analyticsString = "STCN_002";
                break;
            case StoreTabsType.Recruitment:
                analyticsString = "STRC_002";
                break;
            case StoreTabsType.Currencies:
                analyticsString = "STCR_002";
                break;
            default:
                break;
        }
        Singleton<AnalyticsManager>.Instance.UiElement(analyticsString);

        if(needsEnableButton)
        {
            _contentLogic.ToggleTabs(true);
        }
    }

    /// <summary>
    /// Handles offers from StoreOfferCurrencyEntriesDataMap. An entry that isn't in that map, such
    /// as a key from the IAP map, passes through here with no effect.
    /// </summary>
    void onAcceptOfferClickCurrency(string entry, Int32 cost, RectTransform rectTransform, bool enableTabs){
            StoreOfferCurrencyEntriesData storeOfferCurrencyEntriesData;
            if (Singleton<DataManager>.Instance.StoreOfferCurrencyEntriesDataMap.TryGetValue(entry, out storeOfferCurrencyEntriesData))
            {   
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);
                Singleton<SlotManager>.Instance.buyBundle(storeOfferCurrencyEntriesData.Slotid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);

                try
                {
                    // An unknown Currencytypereturn name throws and is logged; by then the bundle
                    // has already been bought, and the save below still runs.
                    CurrencyTypes currencyType = (CurrencyTypes)Enum.Parse(typeof(CurrencyTypes), storeOfferCurrencyEntriesData.Currencytypereturn);

                    switch (currencyType)
                    {
                        case CurrencyTypes.SoftCurrency:
                            Singleton<SlotManager>.Instance.giveCurrency(
                                 storeOfferCurrencyEntriesData.Amountreturn,
                                CurrencyTypes.SoftCurrency,
                                PlayerDataUpdateReasons.ItemBought,
                                Constants.SLOT_STORE);
                            _storeModel.storeController.PlayUiVfx(rectTransform, global::VFXManager.UIVfXAttractor.AttractorType.SoftCurrency, false);
                            break;
                        case CurrencyTypes.Reputation:
                            break;
                        default:
                            GameLog.LogError("Invalid currency type return for offer " + entry);
                            break;
                    }
                    
                }
                catch (Exception e)
                {
                    GameLog.LogError("Invalid transaction return!!" + e);
                }

                _contentLogic.ToggleTabs(true);
                Singleton<ProfileManager>.Instance.SaveProfile();
            }
    }

    /// <summary>
    /// True when the store was opened over the hospital view.
    /// </summary>
    public bool IsStoreInHospital()
    {
        return _storeModel.hospitalController != null;
    }

    /// <summary>
    /// Finishes a gacha purchase after buyBundle. It records recruitment offers and advances the
    /// box progression, so the next purchase reads the next entry. It then grants the reward, loads
    /// the gacha scene to show it and saves the profile.
    /// </summary>
    void onGachaBoxPurchaseSucess(string entry, GachaBoxesData gachaBoxData, string gachaEntryName, GachaInstancesData gachaEntry, RewardInstancesData rewardData, int rewardItemIdx)
    {
        GameLog.Log("Earned gachaEntryName: " + gachaEntryName + ", rewardInstance: " + gachaEntry.Rewardidlist[rewardItemIdx]);

        //record recruitment
        if (gachaBoxData.Isrecruitmentoffer)
        {
            Singleton<ProfileManager>.Instance.AddRecruitmentPurchase();
        }

        //Increment progression attached to profile
        Singleton<ProfileManager>.Instance.LocalProfileData.SaveGachaBoxProgression(gachaBoxData.Gachaboxid);

        //Give reward to player
        int itemGivenIndex = -1;
        // Returns whether the reward was a duplicate and, through itemGivenIndex, which item was
        // given; both values go to the gacha scene.
        bool isDuplicatedReward = RecruitmentRewardFlowHandler.updateProfileWithRewards(
            rewardData.Rewardid,
            rewardData.Itemidarray,
            rewardData.Itemtypeenumarray,
            rewardData.Amountarray,
            true,
            out itemGivenIndex,
            gachaBoxData.GACHARANK, Constants.SLOT_STORE);

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);

        //Launch Gacha Reward Popup
        StoreRecruitmentSceneModel sceneModel = new StoreRecruitmentSceneModel();
        sceneModel.storeController = _contentLogic.SceneController;
        sceneModel.hospitalController = _storeModel.hospitalController;
        sceneModel.rewardInstanceData = rewardData;
        sceneModel.gachaBoxRank = gachaBoxData.GACHARANK;
        sceneModel.gachaBoxData = gachaBoxData;
        sceneModel.storeSceneModel = _storeModel;
        sceneModel.isGachaPurchase = true;
        sceneModel.isDuplicatedReward = isDuplicatedReward;
        sceneModel.itemGivenIdx = itemGivenIndex;

        _storeModel.hospitalController.CheckMissionsFlag = false;

        //Launch Gacha Reward Popup
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();

        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.GachaScene, sceneModel, true));

        Singleton<ProfileManager>.Instance.SaveProfile();
    }

    /// <summary>
    /// Per-offer sort snapshot; blockReason keeps its Max default for offers that aren't blocked.
    /// </summary>
    class DepartmentOfferSortData
    {
        public bool isBlocked = false;
        public Int32 reputationCap = 0;
        public Int32 cost = 0;
        public StoreOfferState blockReason = StoreOfferState.Max;
    }
}
