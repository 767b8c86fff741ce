/*
 * Keeps a client-side copy of the player's wallet balances and training points, backed by the
 * SDK's server-side player data, and turns the SDK's player-data updates into typed change events.
 * init must run first. It caches the balances, builds the name-to-id maps that later lookups
 * index, and subscribes OnPlayerDataUpdated to the SDK. Each update is diffed against the cached
 * values to raise currency and research events, and, once the profile is initialized, staff,
 * training points and consumables are reconciled between the local profile and the server
 * inventory. Writes pick Add or Subtract by the sign of the amount, and migrateData uploads local
 * progress once per section, guarded by marker items.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

using SelriNex.Unity.Helpers.PlayerData;
using SelriNex.Unity.Helpers.GameData;
using SelriNex.Unity.Base.SDK;

public class SlotManager : Singleton<SlotManager>
{	
	// SLOT item string ids
	private const string _migrateStaffId = "Migration_Staff";
	/// <summary>
	/// Marker item names: once one of these is in the server inventory, the matching section of
	/// migrateData is skipped.
	/// </summary>
	private const string _migrateTrainingPointsId = "Migration_TrainingPoints";
	private const string _migrateConsumablesId = "Migration_Consumables";
	/// <summary>
	/// Prefix shared by research-resource item names; researchItemId builds names with it, and
	/// OnPlayerDataUpdated uses it to pick research items out of an update.
	/// </summary>
	private const string _researchPrefixId = "Research_";
	
	/// <summary>
	/// Bundle name to SDK bundle id, filled once in init; the bundle methods check membership
	/// before indexing.
	/// </summary>
	private Dictionary<string, int> _bundleIds = new Dictionary<string, int>();
	/// <summary>
	/// Item name to SDK item id, filled in init. getItemAmount tolerates unknown names, but
	/// hasItemInInventory, updateSpilInventory and migrateData index it directly, so an unknown
	/// name throws KeyNotFoundException there.
	/// </summary>
	private Dictionary<string, int> _itemIds = new Dictionary<string, int>();
	
    /// <summary>
    /// _currencyToId turns a game currency into the SDK id used for wallet calls; _idToCurrency
    /// turns a bundle price's currency id back into the game enum.
    /// </summary>
    private Dictionary<CurrencyTypes, int> _currencyToId = new Dictionary<CurrencyTypes, int>();
    private Dictionary<int, CurrencyTypes> _idToCurrency = new Dictionary<int, CurrencyTypes>();
	
    public delegate void onSoftCurrencyChangedHandler(int amount, int diff);
    public delegate void onHardCurrencyChangedHandler(int amount, int diff);
    public delegate void onPlayerDataUpdatedHandler(string reason, PlayerDataUpdatedData updatedData);
    public delegate void onResearchResourceUpdatedHandler(ResearchResourceType resourceType, int amount, int diff);
    
    /// <summary>
    /// Backing delegates for the events below; they stay null until something subscribes, so every
    /// raise of them is null-checked.
    /// </summary>
    private onSoftCurrencyChangedHandler onSoftCurrencyChangedEvent;
    private onHardCurrencyChangedHandler onHardCurrencyChangedEvent;
    private onPlayerDataUpdatedHandler onPlayerDataUpdatedEvent;
    private onResearchResourceUpdatedHandler onResearchResourceUpdatedEvent;
	
	/// <summary>
	/// Last balances seen; each update compares fresh balances with these to compute the diff
	/// passed to listeners.
	/// </summary>
	private int _localSoftCurrency;
	private int _localHardCurrency;
	private int _localEventCurrency;
	/// <summary>
	/// Per-type training-point amounts last seen on the server; CheckSlotTrainingPointsConsistency
	/// diffs against this map and refreshes it.
	/// </summary>
	private Dictionary<TrainingItemTypes, int> _localTrainingPoints;
	
	/// <summary>
	/// Starts as an empty lambda, so OnPlayerDataUpdated can invoke it without a null check;
	/// subscribers are combined onto it.
	/// </summary>
	private Action<int, int> onEventCurrencyChangedEvent  = (a, b) => {};
	
	/// <summary>
	/// The explicit add/remove accessors write into the private delegate fields, which lets
	/// CleanCurrencyAndInventoryActions reset them directly.
	/// </summary>
	public event onSoftCurrencyChangedHandler onSoftCurrencyChanged 
	{
		add {  onSoftCurrencyChangedEvent = (onSoftCurrencyChangedHandler) Delegate.Combine(onSoftCurrencyChangedEvent, value); }
		remove { onSoftCurrencyChangedEvent = (onSoftCurrencyChangedHandler) Delegate.Remove(onSoftCurrencyChangedEvent, value); }
	}
	
	public event onHardCurrencyChangedHandler onHardCurrencyChanged 
	{
		add {  onHardCurrencyChangedEvent  = (onHardCurrencyChangedHandler) Delegate.Combine(onHardCurrencyChangedEvent , value); }
		remove { onHardCurrencyChangedEvent  = (onHardCurrencyChangedHandler) Delegate.Remove(onHardCurrencyChangedEvent , value); }
	}
	
	public event Action<int, int> onEventCurrencyChanged 
	{
		add {  onEventCurrencyChangedEvent  = (Action<int, int>) Delegate.Combine(onEventCurrencyChangedEvent , value); }
		remove { onEventCurrencyChangedEvent  = (Action<int, int>) Delegate.Remove(onEventCurrencyChangedEvent , value); }
	}
	
	public event onPlayerDataUpdatedHandler onPlayerDataChanged 
	{
		add {  onPlayerDataUpdatedEvent = (onPlayerDataUpdatedHandler) Delegate.Combine(onPlayerDataUpdatedEvent, value); }
		remove { onPlayerDataUpdatedEvent = (onPlayerDataUpdatedHandler) Delegate.Remove(onPlayerDataUpdatedEvent, value); }
	}
	
	public event onResearchResourceUpdatedHandler onResearchResourceChanged 
	{
		add {  onResearchResourceUpdatedEvent = (onResearchResourceUpdatedHandler) Delegate.Combine(onResearchResourceUpdatedEvent, value); }
		remove { onResearchResourceUpdatedEvent = (onResearchResourceUpdatedHandler) Delegate.Remove(onResearchResourceUpdatedEvent, value); }
	}
	
	// Initializes currencies, training points and item id lookups from SLOT data
	public void init()
	{
		#region Currency Setup
        // search and update softCurrency from external source
		Currency sCurrency  = SelriNex.Unity.Spil.GameData.Currencies.FirstOrDefault(x => x.Name == CurrencyTypes.SoftCurrency.ToString());
		// FirstOrDefault yields null when no currency has this name, and reading Id then throws,
		// so the configured currency names must equal the CurrencyTypes names.
		_localSoftCurrency = SelriNex.Unity.Spil.PlayerData.GetCurrencyBalance(sCurrency.Id);
        GameLog.Log("Loaded soft currency: " + _localSoftCurrency);
		// add currency to a map for quick reference
		_currencyToId.Add(CurrencyTypes.SoftCurrency, sCurrency.Id);
		_idToCurrency.Add(sCurrency.Id, CurrencyTypes.SoftCurrency);
        
        // search and update hardCurrency from external source
		Currency hCurrency  = SelriNex.Unity.Spil.GameData.Currencies.FirstOrDefault(x => x.Name == CurrencyTypes.HardCurrency.ToString());
		_localHardCurrency = SelriNex.Unity.Spil.PlayerData.GetCurrencyBalance(hCurrency.Id);
        GameLog.Log("Loaded hard currency: " + _localHardCurrency);
		// add currency to a map for quick reference
		_currencyToId.Add(CurrencyTypes.HardCurrency, hCurrency.Id);
		_idToCurrency.Add(hCurrency.Id, CurrencyTypes.HardCurrency);

        // search and update eventCurrency from external source
		Currency eCurrency  = SelriNex.Unity.Spil.GameData.Currencies.FirstOrDefault(w => w.Name == CurrencyTypes.EventCurrency.ToString());
		_localEventCurrency = SelriNex.Unity.Spil.PlayerData.GetCurrencyBalance(eCurrency.Id);
        GameLog.Log("Loaded event currency: " + _localEventCurrency);
		// add currency to a map for quick reference
		_currencyToId.Add(CurrencyTypes.EventCurrency, eCurrency.Id);
		_idToCurrency.Add(eCurrency.Id, CurrencyTypes.EventCurrency);
        #endregion
		
		// Training points
		_localTrainingPoints = new Dictionary<TrainingItemTypes, int>();
		// Casts each index from 0 to Length-1 to the enum, which relies on TrainingItemTypes
		// values being contiguous from 0; every value, Max included, gets an entry.
		for (int i = 0; i < Enum.GetValues(typeof(TrainingItemTypes)).Length; i++)
		{
			TrainingItemTypes type = (TrainingItemTypes)i;
			// getItemAmount returns 0 for types with no matching item name, so those types start
			// at 0.
			_localTrainingPoints.Add(type, getItemAmount(type.ToString()));
		}
		
		#region Item Ids
		// bundle data
        for (int i = 0; i < SelriNex.Unity.Spil.GameData.Bundles.Count; ++i)
        {
        	Bundle stored_bundle = SelriNex.Unity.Spil.GameData.Bundles[i];
            // A duplicate bundle name makes Add throw here, and a duplicate item name does the
            // same in the next loop.
            _bundleIds.Add(stored_bundle.Name, stored_bundle.Id);
        }
		
		// item ids
		for (int i = 0; i < SelriNex.Unity.Spil.GameData.Items.Count; ++i)
        {
        	var stored_item = SelriNex.Unity.Spil.GameData.Items[i];
            _itemIds.Add(stored_item.Name, stored_item.Id);
        }
		#endregion
		
		// listen for possible changes in currency on SLOT
        SelriNex.Unity.Spil.Instance.OnPlayerDataUpdated += OnPlayerDataUpdated;
	}

    /// <summary>
    /// Runs after each server-side player-data change and brings the cached state in line, raising
    /// events only for values that actually moved.
    /// </summary>
    private void OnPlayerDataUpdated(string reason, PlayerDataUpdatedData updatedData)
    {
        GameLog.Log("PlayerDataUpdated, reason: " + reason);
        
        int currentSoftCurrency = getCurrencyAmount(CurrencyTypes.SoftCurrency);
        if (currentSoftCurrency != _localSoftCurrency)
        {
            // Example: cached 100 and fresh 130 give a diff of 30, so listeners get (130, 30), and
            // the cache becomes 130 for the next comparison.
            int currentDiff = currentSoftCurrency - _localSoftCurrency;
            if (onSoftCurrencyChangedEvent != null)
                onSoftCurrencyChangedEvent(currentSoftCurrency, currentDiff);

            _localSoftCurrency = currentSoftCurrency;
        }
        
        int currentHardCurrency = getCurrencyAmount(CurrencyTypes.HardCurrency);
        if (currentHardCurrency != _localHardCurrency)
        {
            int currentDiff = currentHardCurrency - _localHardCurrency;
			if (onHardCurrencyChangedEvent != null)
				onHardCurrencyChangedEvent (currentHardCurrency, currentDiff);
			
			_localHardCurrency = currentHardCurrency;
		}
        
        int currentEventCurrency = getCurrencyAmount(CurrencyTypes.EventCurrency);
        if (currentEventCurrency != _localEventCurrency)
        {
            int currentEventCurrencyDiff = currentEventCurrency - _localEventCurrency;
            onEventCurrencyChangedEvent(currentEventCurrency, currentEventCurrencyDiff);
        }
        _localEventCurrency = currentEventCurrency;
		
		// Generic listeners receive the raw update only after the currency events have fired and
		// the caches are current.
		if (onPlayerDataUpdatedEvent != null)
			onPlayerDataUpdatedEvent(reason, updatedData);
		
		// Each updated item carries its own delta, which is passed to research listeners unchanged
		// rather than recomputed.
		var itemsUpdated = updatedData.items.Count;
		if (itemsUpdated > 0)
		{
			for (int i = 0; i < itemsUpdated; i++)
			{
				var item = updatedData.items[i];
				// we filter out the information related to research resources
				var itemName = item.name;
				// Contains, not StartsWith, so the prefix may appear anywhere in the item name.
				if (!string.IsNullOrEmpty(itemName) && itemName.Contains(_researchPrefixId))
				{
					// first search for wich resource matches in the name of the SLOT item
					foreach (ResearchResourceType resource in Enum.GetValues(typeof(ResearchResourceType)))
					{
						if (itemName.Contains(resource.ToString()))
						{
							if (onResearchResourceUpdatedEvent != null)
								onResearchResourceUpdatedEvent(resource, getItemAmount(itemName), item.delta);
						}
					}
				}
			}
		}
        
        // Only this exact reason string triggers the deep-link splash, with skipReceivedCheck
        // false, so it shows only if a deep-link reward was flagged.
        if (reason.Equals("Deeplink From Client"))
        {
            GameLog.Log("[DEEPLINKING] Received deeplinkg from client, player data updated...");
            StartCoroutine(ShowDeepLinkingSplashScreen(false));
        }

		GameLog.Log("HardCurrency: "   + getCurrencyAmount(CurrencyTypes.HardCurrency) + 
			        "  SoftCurrency: " + getCurrencyAmount(CurrencyTypes.SoftCurrency));
		
		// Reconciliation reads and writes LocalProfileData, so it waits until the profile manager
		// reports that it is initialized.
		if (Singleton<ProfileManager>.Instance.IsInitialized)
			CheckSlotDataConsistency();
    }

    /// <summary>
    /// Coroutine that polls once per frame until initialization is ready, requests the push splash,
    /// waits one second and then credits the reward.
    /// </summary>
    public IEnumerator PushNotificationReward(NotificationRewardData reward)
    {
        GameLog.Log("[PUSHNOTIFICATIONS] Waiting for initialization ready...");
        while (!Singleton<InitializationManager>.Instance.IsInitializationReady)
        {
            yield return null;
        }

        GameLog.Log("[PUSHNOTIFICATIONS] Requesting push notification splash screen");
        SelriNex.Unity.Spil.Instance.SendCustomEvent("requestSplashscreenPush");
        yield return new UnityEngine.WaitForSeconds(1f);
        int amount = reward.reward;
        // currencyId is cast straight to CurrencyTypes, so it must be the enum's numeric value,
        // not an SDK currency id.
        CurrencyTypes type = (CurrencyTypes)reward.currencyId;
        GameLog.Log("[PUSHNOTIFICATIONS]: Reward adding " + amount + " of " + type);

        // addToStatistic keeps its default of true, so a soft-currency reward also counts toward
        // the profile statistic.
        Singleton<SlotManager>.Instance.giveCurrency(amount, type, PlayerDataUpdateReasons.EventReward, Constants.SLOT_REWARD);
    }

    /// <summary>
    /// Coroutine that keeps the loading overlay up for at least one second around the splash
    /// request; the overlay is hidden whether or not the request is sent.
    /// </summary>
    public IEnumerator ShowDeepLinkingSplashScreen(bool skipReceivedCheck = false)
    {
        GameLog.Log("[DEEPLINKING] Waiting for game initialization");
        while (!Singleton<InitializationManager>.Instance.IsInitializationReady)
        {
            yield return null;
        }

        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
        yield return new UnityEngine.WaitForSeconds(1f);
        if (Singleton<IntroCheckSlotInitialization>.Instance.ReceivedDeepLinkReward || skipReceivedCheck)
        {
            GameLog.Log("[DEEPLINKING] Requesting Deep Link Splash Screen: ");
            SelriNex.Unity.Spil.Instance.SendCustomEvent("requestSplashscreenDeeplink");
        }

        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    // Checks that both server and client match Staff, Training Points and Consumables
    public void CheckSlotDataConsistency()
    {
        // The three checks run independently, and each may write to the server inventory or to the
        // local profile.
        CheckSlotStaffConsistency();
        CheckSlotTrainingPointsConsistency();
        CheckSlotConsumablesConsistency();
    }
    
    private void CheckSlotTrainingPointsConsistency()
    {
        // Iterates a copy so the loop can assign into _localTrainingPoints without changing the
        // collection being enumerated.
        Dictionary<TrainingItemTypes, int> localTPsCopy = new Dictionary<TrainingItemTypes, int>(_localTrainingPoints);
        foreach(KeyValuePair<TrainingItemTypes, int> trainingPointsPair in localTPsCopy)
        {
            int currentTrainingPoints = getItemAmount(trainingPointsPair.Key.ToString());
			// if they have different values, reveal that it has changed
			if (currentTrainingPoints != trainingPointsPair.Value)
			{
				// The HUD receives only the diff: cache 5 and server 8 pass +3. The cache updates
				// even when no hospital controller exists, so that change is never reported later.
				int currentDiff = currentTrainingPoints - trainingPointsPair.Value;
				if (null != Singleton<MissionManager>.Instance.HospitalController)
					Singleton<MissionManager>.Instance.HospitalController.PlayerHudLogic.updateTrainingPointsInfo(trainingPointsPair.Key, currentDiff);

				_localTrainingPoints[trainingPointsPair.Key] = currentTrainingPoints;
			}
        }   
    }
    
    /// <summary>
    /// Pairs list positions with ConsumableType values (the i-th descriptor is treated as
    /// ConsumableType i), so ConsumablesList must be ordered by enum value.
    /// </summary>
    private void CheckSlotConsumablesConsistency()
    {
        List<ConsumableDescriptor> consumablesList = Singleton<ProfileManager>.Instance.LocalProfileData.ConsumablesList;
        int type = 0;
        foreach(ConsumableDescriptor consumable in consumablesList)
        {
            ConsumableType consumableType = (ConsumableType)type;
            int clientConsumable = consumable.collected-consumable.spent;
            int serverConsumable = getItemAmount(consumableType.ToString());
            // The larger count wins. Example: collected 10 and spent 4 give a client count of 6. A
            // server count of 9 raises the local collected by 3 to 13, while a server count of 4
            // adds 2 to the server instead.
            int changeDifference = UnityEngine.Mathf.Abs(serverConsumable - clientConsumable);
            if (serverConsumable < clientConsumable)
            {
                // meaning the player has consumables that was never registered on SLOT
                changeInventory(consumableType.ToString(), changeDifference, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
            }
            else if (serverConsumable > clientConsumable)
            {
                // meaning some consumables may have been added to the account
                ConsumableDescriptor updatedData = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(consumableType);
                updatedData.collected += changeDifference;
                Singleton<ProfileManager>.Instance.LocalProfileData.SetConsumableDescriptor(consumableType, updatedData, false, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION, string.Empty);
            }
            type++;
        }
    }
    
    /// <summary>
    /// For each configured staff type, whichever side owns the staff has it copied to the other
    /// side; this method only adds and never removes ownership.
    /// </summary>
    private void CheckSlotStaffConsistency()
    {
        foreach(StaffDataEntriesData data in Singleton<DataManager>.Instance.StaffConfigurationDataMap.Values)
        {
            bool localHasStaff = Singleton<ProfileManager>.Instance.LocalProfileData.StaffOwned.Find(x => x.StaffTypeID.Equals(data.Stafftypeid)) != null;
            if (hasItemInInventory(data.Stafftypeid) && !localHasStaff)
            {
                // New local staff gets the configured base Skill, Empathy and Dedication values
                // from the staff data.
                Singleton<ProfileManager>.Instance.LocalProfileData.AddNewStaff(data.Stafftypeid, data.Skill, data.Empathy, data.Dedication, PlayerDataUpdateReasons.ServerUpdate, Constants.SLOT_INITIALIZATION, false);
            }
            else if (!hasItemInInventory(data.Stafftypeid) && localHasStaff)
            {
                GameLog.LogError("Data mismatch detected, the player added a staff and it wasn't reported properly to SLOT. Reporting now");
                changeInventory(data.Stafftypeid, 1, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
            }
        }
    }

    public void saveOnlineProfile(string serializedData)
    {
        SelriNex.Unity.Spil.Instance.SetPrivateGameState(serializedData);
        GameLog.Log("saved private game state: " + serializedData);
    }

    public string loadOnlineProfile() 
    {
        // Null or empty is returned unchanged; any other string passes through Regex.Unescape,
        // which turns backslash escapes back into their characters.
        string game_data = SelriNex.Unity.Spil.Instance.GetPrivateGameState();

        if (String.IsNullOrEmpty(game_data))
        {
            return game_data;
        }
        else {
            return Regex.Unescape(game_data);
        }
    }
    
    /// <summary>
    /// Requires init, since the marker names are looked up in _itemIds. Each of the three sections
    /// runs only while its marker item is absent, and the marker is added after that section's
    /// items have been sent.
    /// </summary>
    public void migrateData()
    {
        // check if migration has already occurred
        // staff
        if (!SelriNex.Unity.Spil.PlayerData.InventoryHasItem(_itemIds[_migrateStaffId]))
        {
            // add all local staff to server
            List<ProfileStaffData> localStaff = Singleton<ProfileManager>.Instance.LocalProfileData.StaffOwned;
            foreach (ProfileStaffData staffData in localStaff)
            {
                // Staff already on the server is skipped, so each staff type is added with amount
                // 1 at most once.
                if (!hasItemInInventory(staffData.StaffTypeID))
                {
                    changeInventory(staffData.StaffTypeID, 1, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION, false);
                }
                GameLog.Log("Migrating staff: " + staffData.StaffTypeID);
            }
            SelriNex.Unity.Spil.PlayerData.Inventory.Add(_itemIds[_migrateStaffId], 1, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
        }
        
        // training points
        if (!SelriNex.Unity.Spil.PlayerData.InventoryHasItem(_itemIds[_migrateTrainingPointsId]))
        {
            // add all local training points to server
            Dictionary<TrainingItemTypes, int> _trainingPointsPools = Singleton<ProfileManager>.Instance.LocalProfileData.TrainingPointsPools;
            foreach (KeyValuePair<TrainingItemTypes, int> pair in _trainingPointsPools)
            {
                // just pass it along, there no reason to check if the reason is duplicated, as this will run once
                changeInventory(pair.Key.ToString(), pair.Value, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION, false);
                GameLog.Log("Migrating training point: " + pair.Key.ToString() + ", value: " + pair.Value);
            }
            SelriNex.Unity.Spil.PlayerData.Inventory.Add(_itemIds[_migrateTrainingPointsId], 1, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
        }
        
        // consumables
        if (!SelriNex.Unity.Spil.PlayerData.InventoryHasItem(_itemIds[_migrateConsumablesId]))
        {
            // setting in SLOT the amount of consumables the player has based on local profile data
            List<ConsumableDescriptor> _consumables = Singleton<ProfileManager>.Instance.LocalProfileData.ConsumablesList;
            int type = 0;
            // just pass it along, there no reason to check if the reason is duplicated, as this will run once
            foreach (ConsumableDescriptor consumable in _consumables)
            {
                // The remaining count is collected minus spent, and list position gives the type,
                // as in CheckSlotConsumablesConsistency.
                int left = consumable.collected-consumable.spent;
                ConsumableType consumableType = (ConsumableType)type;
                changeInventory(consumableType.ToString(), left, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION, false);
                GameLog.Log("Migrating consumable: " + consumableType.ToString() + ", value: " + left);
                type++;
            }
            SelriNex.Unity.Spil.PlayerData.Inventory.Add(_itemIds[_migrateConsumablesId], 1, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
        }
    }

    /// <summary>
    /// The sign chooses the operation: zero or more is added, and a negative amount is subtracted
    /// by its magnitude, so -50 subtracts 50. The transaction id is passed only on the Add path.
    /// </summary>
    private void updateSpilWallet(int amount, CurrencyTypes type, string reason, string location, string reasonDetails = null, string transactionId = null)
    {
		if (amount >= 0)
			SelriNex.Unity.Spil.PlayerData.Wallet.Add(_currencyToId[type], amount, reason, location, reasonDetails, transactionId);
		else
			SelriNex.Unity.Spil.PlayerData.Wallet.Subtract(_currencyToId[type], -amount, reason, location, reasonDetails);
	}
	
    /// <summary>
    /// Always asks the SDK rather than the cached fields, so it reflects the latest server balance.
    /// </summary>
    public int getCurrencyAmount(CurrencyTypes type)
    {
        return SelriNex.Unity.Spil.PlayerData.GetCurrencyBalance(_currencyToId[type]);
    }

    /// <summary>
    /// The profile statistic changes only for soft currency with addToStatistic true, while the
    /// wallet changes for any currency.
    /// </summary>
    public void giveCurrency(int amount, CurrencyTypes type, string reason, string location, bool addToStatistic = true, string reasonDetails = null, string transactionId = null)
    {
    	if (addToStatistic && type == CurrencyTypes.SoftCurrency)
    		Singleton<ProfileManager>.Instance.LocalProfileData.addSoftCurrencyStatistic(amount);
    	
		updateSpilWallet(amount, type, reason, location, reasonDetails, transactionId);
	}
	
	/// <summary>
	/// amount is given as a positive number and negated here; updateSpilWallet turns it back into a
	/// Subtract of the same size. Soft-currency removals always update the statistic.
	/// </summary>
	public void removeCurrency(int amount, CurrencyTypes type, string reason, string location, string reasonDetails = null)
	{
		if (type == CurrencyTypes.SoftCurrency)
			Singleton<ProfileManager>.Instance.LocalProfileData.removeSoftCurrencyStatistic(amount);
		
		updateSpilWallet(-amount, type, reason, location, reasonDetails);
	}
	
	/// <summary>
	/// Clears the soft-currency, hard-currency and research subscribers; player-data and
	/// event-currency subscribers stay attached.
	/// </summary>
	public void CleanCurrencyAndInventoryActions()
	{
		onSoftCurrencyChangedEvent = null;
		onHardCurrencyChangedEvent = null;
		onResearchResourceUpdatedEvent = null;
	}

	/// <summary>
	/// Adds to any existing subscribers rather than replacing them, so registering the same handler
	/// twice makes it run twice per change.
	/// </summary>
	public void SetCurrencyActions(onSoftCurrencyChangedHandler softCurrencyAction, onHardCurrencyChangedHandler hardCurrencyAction)
	{
		onSoftCurrencyChanged += softCurrencyAction;
		onHardCurrencyChanged += hardCurrencyAction;
	}
	
	/// <summary>
	/// Unknown item names return 0 rather than throwing, and a negative server amount is clamped to
	/// 0.
	/// </summary>
	public int getItemAmount(string type) {
		
		if (_itemIds.ContainsKey(type))
			return SelriNex.Unity.Spil.PlayerData.GetItemAmount(_itemIds[type]) >= 0 ? SelriNex.Unity.Spil.PlayerData.GetItemAmount(_itemIds[type]) : 0;
		
		return 0;
	}
	
	/// <summary>
	/// Indexes _itemIds directly, so id must be a known item name.
	/// </summary>
	public bool hasItemInInventory(string id)
	{
		return SelriNex.Unity.Spil.PlayerData.InventoryHasItem(_itemIds[id]);
	}
	
	public void changeInventory(string id, int amount, string reason, string location, bool addToStatistic = true, string reasonDetails = null)
	{
		updateSpilInventory(id, amount, reason, location, reasonDetails);
	}
	
    /// <summary>
    /// As with the wallet, zero or more is added and a negative amount is subtracted by its
    /// magnitude.
    /// </summary>
    private void updateSpilInventory(string type, int amount, string reason, string location, string reasonDetails = null) 
    {
		if (amount >= 0)
			SelriNex.Unity.Spil.PlayerData.Inventory.Add(_itemIds[type], amount, reason, location, reasonDetails);
		else
			SelriNex.Unity.Spil.PlayerData.Inventory.Subtract(_itemIds[type], -amount, reason, location, reasonDetails);
	}
	
	/// <summary>
	/// Sums the server amounts of every type except Max, with the same contiguous-from-0 enum cast
	/// as init.
	/// </summary>
	public int getTrainingPointsAmount()
	{
		int totalTrainingPoints = 0;
		for (int i = 0; i < Enum.GetValues(typeof(TrainingItemTypes)).Length; i++)
		{
			TrainingItemTypes type = (TrainingItemTypes)i;
			if (type != TrainingItemTypes.Max)
				totalTrainingPoints += getItemAmount(type.ToString());
		}
		
		return totalTrainingPoints;
	}

    /// <summary>
    /// Converts each stack of legacy training cards into points of its training type, then empties
    /// the map so the conversion happens once. Example: 3 cards whose entry has Amount 20 add 60
    /// points. Cards with no config entry are cleared without being converted.
    /// </summary>
    public void ConvertTrainingCardsToTrainingPoints()
    {
        if (Singleton<ProfileManager>.Instance.LocalProfileData.TrainingItemMap.Count == 0)
        {
            return; //nothing to convert
        }
        foreach (KeyValuePair<string, int> pair in Singleton<ProfileManager>.Instance.LocalProfileData.TrainingItemMap)
        {
            // Logged once per card entry, not once per call.
            GameLog.LogWarning("[LocalProfileData] ConvertTrainingCardsToTrainingPoints(): Player has deprecated training cards that must be converted into training points.");
            TrainingCardEntriesData trainingItemEntry = null;
            if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(pair.Key, out trainingItemEntry))
            {
                int totalTrainingPoints = pair.Value * trainingItemEntry.Amount;
                changeInventory(trainingItemEntry.TRAININGITEMTYPES.ToString(), totalTrainingPoints, PlayerDataUpdateReasons.ClientServerMismatch, Constants.SLOT_DATA_MIGRATION);
            }
        }
        Singleton<ProfileManager>.Instance.LocalProfileData.TrainingItemMap.Clear();
    }
    #region InventoryResearchResources
	/// <summary>
	/// Adds alongside any existing handlers; CleanCurrencyAndInventoryActions removes them all.
	/// </summary>
	public void SetInventoryResearchActions(onResearchResourceUpdatedHandler resourceResearchAction)
	{
		onResearchResourceChanged += resourceResearchAction;
	}
    #endregion
    
    /// <summary>
    /// Reports only the first listed price. An unknown name yields price -1 with currency set to
    /// HardCurrency, so callers must treat a negative price as not found.
    /// </summary>
    public void getBundlePrice(string itemType, out int price, out CurrencyTypes currencyType) 
    {
    	if (!_bundleIds.ContainsKey(itemType))
    	{
    		GameLog.LogError("Bundle id not found, id: " + itemType);
			price = -1;
			currencyType = CurrencyTypes.HardCurrency;
    		return;
		}
		
		Bundle bundle = SelriNex.Unity.Spil.GameData.GetBundle(_bundleIds[itemType]);
		// Prices[0] requires at least one price per bundle, and any later prices are ignored.
		BundlePrice bundlePrice = bundle.Prices[0];
		
		price = bundlePrice.Value;
		// Throws KeyNotFoundException if the price uses a currency that init did not map.
		currencyType = _idToCurrency[bundlePrice.CurrencyId];
    }
    
    /// <summary>
    /// Only deducts the first price through removeCurrency. It grants no items and does not check
    /// the balance; canBuyBundle performs that check separately.
    /// </summary>
    public void buyBundle(string itemType, string reason, string location, string reasonDetails = null)
    {
    	if (!_bundleIds.ContainsKey(itemType))
    	{
    		GameLog.LogError("Bundle id not found, id: " + itemType);
    		return;
		}
		
		Bundle bundle = SelriNex.Unity.Spil.GameData.GetBundle(_bundleIds[itemType]);
		BundlePrice bundlePrice = bundle.Prices[0];
		
		CurrencyTypes currencyType = _idToCurrency[bundlePrice.CurrencyId];
		
		// as bundle buys will show the required amount needed to buy, it won't have a unique reason to call it, therefore we assume that the reason
		// is just a player buing it, as he/she has the necessary resources to buy it
		if (reason == string.Empty)
			reason = PlayerDataUpdateReasons.ItemBought;
		
		removeCurrency(bundlePrice.Value, currencyType, reason, location, reasonDetails);
    }
    
    public bool canBuyBundle(string itemType)
    {
    	if (!_bundleIds.ContainsKey(itemType))
    	{
    		GameLog.LogError("Bundle id not found, id: " + itemType);
    		return false;
		}
		
		Bundle bundle = SelriNex.Unity.Spil.GameData.GetBundle(_bundleIds[itemType]);
		BundlePrice bundlePrice = bundle.Prices[0];
		CurrencyTypes currencyType = _idToCurrency[bundlePrice.CurrencyId];
		
		// Compares against the live server balance; 40 against a price of 50 returns false.
		return getCurrencyAmount(currencyType) >= bundlePrice.Value;
    }
    
    /// <summary>
    /// Names the store entry for the next unit owned: a department type X with 2 owned gives "X_3".
    /// </summary>
    public static string departmentStoreId(DepartmentType departmentType, int amountOwned)
    {
		amountOwned++;
		string storeId = departmentType.ToString() + "_" + amountOwned;
		return storeId;
    }
    
    public static string departmentLevelupId(DepartmentType departmentType, int level)
    {
    	// Uses the level as given, unlike departmentStoreId, so level 4 gives "X_levelup_4".
    	string storeId = departmentType.ToString() + "_levelup_" + level;
    	return storeId;
    }
    
    public static string trainingLevelupId(TrainingItemTypes TrainingType, StaffRank rank, int currentLevel)
    {
		// Uses the next level: current level 1 at rank R gives "Type_R_2".
		currentLevel++;
		string storeId = TrainingType.ToString() + "_" + rank.ToString() + "_" + currentLevel;
		return storeId;
    }

    public static string researchItemId(ResearchResourceType researchType)
    {
        // Produces the item names that OnPlayerDataUpdated matches: the research prefix followed
        // by the enum name.
        return _researchPrefixId + researchType.ToString();
    }
}
