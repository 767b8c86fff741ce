/*
 * Turns game happenings into analytics calls on the Spil SDK instance. Each public method builds
 * either a string-keyed parameter map or a descriptor string. That result goes to TrackEvent,
 * which writes a GameLog line and sends a custom event, or straight to a dedicated Spil tracking
 * method. Mission and surgery methods share getMissionEventIdSuffix to tag non-main mission types
 * in level names. Several methods read current balances from the ProfileManager, SlotManager and
 * ConsumableManager singletons at the moment they run. Elapsed times become whole seconds
 * (milliseconds for timeouts) through Convert.ToInt32, which rounds to the nearest integer.
 */
using System;
using System.Collections.Generic;

using SelriNex.Unity.Helpers.GameData;

/// <summary>
/// Init has an empty body, so nothing must be set up before the senders are used; each call builds
/// its own map and no state is kept between calls.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
	#region public enums

	public enum VideoAdIdentifier
	{
		rushContruction = 1,
		rushUpgrade,
		rushBed,
		store,
		videoCollection,
		max
	}
	
	public enum VideoAdState
	{
		didDisplay = 1,
		didDismiss,
		didClose,
		didNotLoad,
		didError,
        max
	}
	
	/// <summary>
	/// StaffMoved sends the member name as text, so renaming a member changes the reported reason
	/// string.
	/// </summary>
	public enum StaffMovementReason
	{
		NewStaff_Gacha,
		NewStaff_missionReward,
		BreakRoomEnter,
		BreakRoomExit,
		DepartmentEnter,
		DepartmentExit,
		AssignedToResearch,
		AssignToEventMission,
		UnassignFromEventMission
	}

	/// <summary>
	/// UsedEnergyRefill sends these as their numeric values (real=1, heart=2, cash=3, free=4),
	/// while GameSurgeryEnd uses the name of cash as a currency name.
	/// </summary>
	public enum RushCurrency
	{
		real = 1,
		heart,
		cash,
		free,
		max
	}
	
	/// <summary>
	/// getMissionEventIdSuffix turns these into level-name suffixes; the mission methods report
	/// every value other than Main as "secondary" difficulty and add a levelId for it.
	/// </summary>
	public enum MissionTypeIdentifier
	{
		Main,
		Secondary,
		DailyGrind,
		Event
	}

	#endregion

	#region constants

	/// <summary>
	/// c_locationScreenSurgery is the screen passed with surgery reward wallet events.
	/// </summary>
	public const string c_locationScreenStore		= "Store";
	public const string c_locationScreenHospital	= "Hospital";
	public const string c_locationScreenSurgery		= "Surgery";
	
	#endregion
	
	#region public API 
		
	public void Init()
	{
	}

	/// <summary>
	/// Concatenates the enum name and the instance number with no separator, so instance 2 yields
	/// the department type name followed directly by "2".
	/// </summary>
	public string getDepartmentAnalyticEventName(DepartmentType departmentType, int departmentInstance)
	{
		string analyticsDepartmentEventName = departmentType.ToString() + departmentInstance;
		
		return analyticsDepartmentEventName;
	
	}
	
	/// <summary>
	/// Main and any unlisted value give an empty suffix, which callers compare against string.Empty
	/// to leave main mission names untouched; Event turns "m1_mission" into "m1_mission_event".
	/// </summary>
	private string getMissionEventIdSuffix(AnalyticsManager.MissionTypeIdentifier missionType)
	{
		switch(missionType)
		{
		case AnalyticsManager.MissionTypeIdentifier.Main:			return string.Empty;
		case AnalyticsManager.MissionTypeIdentifier.Secondary:		return "_secondary";
		case AnalyticsManager.MissionTypeIdentifier.DailyGrind:		return "_grind";
		case AnalyticsManager.MissionTypeIdentifier.Event:			return "_event";
		default: 													return string.Empty;
		}
	}

	#endregion

	#region private implementation - Spil SDK senders

	/// <summary>
	/// Every custom event passes through here: the GameLog line is written before the send, and
	/// with no customLog the line ends in "key -&gt; ".
	/// </summary>
	private void TrackEvent(string key, Dictionary< string, object > map, string customLog = "")
	{
		string log = key + " -> " + customLog;
		GameLog.AnalyticsLog("Analytic event: " + log );
		SelriNex.Unity.Spil.Instance.SendCustomEvent(key, map);
	}
	
	/// <summary>
	/// Reports load time to the main screen as a timeElapLoad event; elapsed seconds are rounded
	/// and sent as a string, so 12.6 s becomes "13".
	/// </summary>
	public void GeneralLoadMainMenu(TimeSpan elapsed)
	{
		int elapsed_int = Convert.ToInt32(elapsed.TotalSeconds);
		string elapsed_string = elapsed_int.ToString();
		
		Dictionary<string, object> params_map = new Dictionary<string,object>();
		params_map.Add("timeElap", elapsed_string);
		params_map.Add("pointInGame", "mainScreen");
		
		// create custom log
		string customLog = "timeElap = " + elapsed_string + " pointInGame = mainScreen";
		
		this.TrackEvent("timeElapLoad", params_map, customLog);
	}

	/// <summary>
	/// Same timeElapLoad event as GeneralLoadMainMenu, with the download step name as pointInGame
	/// so every step's time shares one event key.
	/// </summary>
	public void GeneralLoadDownloadSteps(string downloadStepName, TimeSpan elapsed)
	{
		int elapsed_int = Convert.ToInt32(elapsed.TotalSeconds);
		string elapsed_string = elapsed_int.ToString();
		
		Dictionary<string, object> params_map = new Dictionary<string,object>();
		params_map.Add("timeElap", elapsed_string);
		params_map.Add("pointInGame", downloadStepName);
		
		// create custom log
		string customLog = "timeElap = " + elapsed_string + " pointInGame = " + downloadStepName;
		
		this.TrackEvent("timeElapLoad", params_map, customLog);
    }

	/// <summary>
	/// Sends a milestone for the step, then a timeElapLoad event measured from a start point. With
	/// no startStepIdx the start point is "SDK-install"; otherwise it is built like the step
	/// descriptor, so stepIdx "3" and stepName "intro" give "tutorialStep_3_intro".
	/// </summary>
	public void GeneralTutorialStepSpil(string stepIdx, string stepName,string startStepIdx ,string startStepName, TimeSpan elapsed)
	{	
		// Sent events via Spil API
		string stepDescriptor = "tutorialStep_" + stepIdx + "_" + stepName;
		SelriNex.Unity.Spil.Instance.TrackMilestoneAchievedEvent(stepDescriptor);
		GameLog.AnalyticsLog("Analytic event: " + stepDescriptor );
		
		// create timeElap event
		string startFrom = string.Empty;
		if( string.IsNullOrEmpty(startStepIdx) )
		{
			startFrom = "SDK-install";
		}
		else
		{
			startFrom = "tutorialStep_" + startStepIdx + "_" + startStepName;
		}

		// Convert.ToInt32 throws when the seconds fall outside int range; the catch logs the step
		// and elapsed value, so the milestone already sent stands and the caller sees no
		// exception.
		try
		{
			int elapsed_int = Convert.ToInt32(elapsed.TotalSeconds);
			string elapsed_string = elapsed_int.ToString();
			Dictionary<string, object> params_map = new Dictionary<string,object>();
			params_map.Add("startPoint", startFrom);
			params_map.Add("timeElap", elapsed_string);
			params_map.Add("pointInGame", stepDescriptor);
			
			// create custom log
			string customLog = "timeElap = " + elapsed_string + " startPoint = " + startFrom + " pointInGame = " + stepDescriptor;
			
			this.TrackEvent("timeElapLoad", params_map, customLog);
		}
		catch
		{
			GameLog.LogError("[AnalyticManager] timeElapLoad for " + stepDescriptor + " has an error in the time elapsed: " + elapsed);
		}
	}

	/// <summary>
	/// Returns true only while the local profile's MainNarrativeThread is below 4.
	/// </summary>
	public bool canCheckForTutorialStepSpil()
	{
		return Singleton<ProfileManager>.Instance.LocalProfileData.MainNarrativeThread < 4;
	}

	public void GeneralVideoAd(VideoAdIdentifier id, VideoAdState state, int reward, string location)
	{
		// track event using Spil's service, and also log it
		string eventName = string.Empty;
		Dictionary<string, object> map = new Dictionary<string,object>();
		map.Add("location", location);
		
		// Only location goes into the map, and the state picks the event name: didDisplay,
		// didDismiss and didClose get their own names, and every other value, including didNotLoad
		// and didError, is reported as a failed load.
		if ( state == VideoAdState.didDisplay )
		{
			eventName = "didDisplayRewardedVideo";
		}
		else if ( state == VideoAdState.didDismiss )
		{
			eventName = "didDismissRewardedVideo";
		}
		else if ( state == VideoAdState.didClose )
		{
			eventName = "didCloseRewardedVideo";
		}
		else
		{
			// its didFailedToLoad
			eventName = "didFailToLoadRewardedVideo";
		}
		
		this.TrackEvent(eventName, map);
	}
	
	/// <summary>
	/// Sends a milestone named gen_episode_seg_ plus the id, with no map and no GameLog line.
	/// </summary>
	public void GeneralEpisodeSegment(string id)
	{
		// Sent events via Spil API
		string eventName = "gen_episode_seg_" + id;
		SelriNex.Unity.Spil.Instance.TrackMilestoneAchievedEvent(eventName);
	}

	/// <summary>
	/// Reported as a generic milestoneAchieved custom event whose description is department_built_
	/// plus the id; position and iteration travel as strings.
	/// </summary>
	public void ManagementDepartmentBuilt(string id, string pos, string iter)
	{
		string milestoneDescription = "department_built_" + id;

		Dictionary<string, object> map = new Dictionary<string, object>();
		map.Add("milestoneDescription", milestoneDescription);
		map.Add("location", pos);
		map.Add("iteration", iter);

		TrackEvent("milestoneAchieved",map);
	}
		
	/// <summary>
	/// Type and position are joined as "id_pos" so upgrades of the same department in different
	/// places stay apart; level goes as a string and iter as an int.
	/// </summary>
	public void ManagementDepartmentUpgrade(string id, int iter, int level, string pos)
	{
		string typeId = id + "_" + pos;

		SelriNex.Unity.Spil.Instance.TrackUpgradeEvent(typeId,level.ToString(),Constants.REASON_DEPARTMENT_UPGRADE,iter);
	}
			
	/// <summary>
	/// Sent as a generic upgrade event: reason names the staff, upgradeId holds the department,
	/// achievement holds effi and level holds the staff total, all as strings.
	/// </summary>
	public void ManagementAssignStaff(string staff_id, string dep_id, float effi, int total_staff)
	{
		Dictionary<string, object> map = new Dictionary<string, object>();
		map.Add("reason",staff_id + " assigned.");
		map.Add("upgradeId",dep_id);
		map.Add("achievement",effi.ToString());
		map.Add("level",total_staff.ToString());
		TrackEvent("upgrade", map); 
	}
	
	/// <summary>
	/// The level name is id + "_operation" plus the mission suffix, so id "s5" on a DailyGrind
	/// mission gives "s5_operation_grind", and every non-Main mission also gets a levelId from
	/// type_id. GameSurgeryEnd builds the same name, so start and end events pair up.
	/// </summary>
	public void GameSurgeryStart(string id, int diff, MissionTypeIdentifier missionType, string type_id)
	{

		Dictionary<string, object> map = new Dictionary<string, object>();

		string levelDescription = id + "_operation";
		string suffix = getMissionEventIdSuffix(missionType);
		if (suffix != string.Empty)
		{
			levelDescription += suffix;
		}

		map.Add("level", levelDescription);

		map.Add("difficulty", diff.ToString());
		if (missionType != MissionTypeIdentifier.Main)
		{
			string levelId = type_id;
			map.Add("levelId", levelId);
		}

		TrackEvent("levelStart", map, levelDescription);
	}

	/// <summary>
	/// Sends the outcome first, levelComplete or levelFailed chosen by victory, under the same
	/// level name as GameSurgeryStart. It then sends a wallet/inventory event describing the
	/// reward.
	/// </summary>
	public void GameSurgeryEnd(string id, string type_id, int diff, int life_rem, bool victory, bool rage_quit, float speed, float accu, float effi, int reput, int cash, bool cons_hyp, bool cons_pr, bool cons_ins, int total, int curr_reput, int curr_gold, int curr_cash, int curr_depart, int curr_aval_bed, int curr_staff, int curr_train_cards, int curr_disc, int curr_lost, MissionTypeIdentifier missionType)
	{
		// track outcome
		Dictionary<string, object> map = new Dictionary<string, object>();
		
		string eventName = victory ? "levelComplete" : "levelFailed";
		
		string levelDescription = id + "_operation";
		string suffix = getMissionEventIdSuffix(missionType);
		if (suffix != string.Empty)
		{
			levelDescription += suffix;
		}

		map.Add("level", levelDescription);
		
		map.Add("difficulty", diff.ToString());
		// speed, accu and effi are sent under the keys speed, turns and score, each as its default
		// float string.
		map.Add("speed", speed.ToString());
		map.Add("turns", accu.ToString());
		map.Add("score", effi.ToString());


		if (missionType != MissionTypeIdentifier.Main)		
		{
			string levelId = type_id;
			map.Add("levelId", levelId);
		}

		this.TrackEvent(eventName, map, levelDescription);
		// track reward
		List<TrackingCurrency> list_currency = new List<TrackingCurrency>();
		List<TrackingItem> list_item = new List<TrackingItem>();
		
		// add the pieces
		// reputation
		if ( reput != 0 )
		{
			TrackingCurrency tcurrency = new TrackingCurrency();
			tcurrency.name = CurrencyTypes.Reputation.ToString(); 
			tcurrency.currentBalance = Singleton<ProfileManager>.Instance.GetReputation();
			tcurrency.delta = reput; 
			tcurrency.type = (int)SlotCurrencyType.CurrencyType_SOFTCURRENCY; 
			list_currency.Add(tcurrency);
		}
		
		// Cash is recorded only when positive, named after RushCurrency.cash and paired with the
		// SlotManager soft currency amount.
		if ( cash > 0 )
		{
			TrackingCurrency tcurrency = new TrackingCurrency();
			tcurrency.name = RushCurrency.cash.ToString(); 
			tcurrency.currentBalance = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency); 
			tcurrency.delta = cash; 
			tcurrency.type = (int)SlotCurrencyType.CurrencyType_CASH; 
			list_currency.Add(tcurrency);
		}
		
		// hypo already went into the consumable
		if ( cons_hyp )
		{
			TrackingItem titem = new TrackingItem();
			titem.name = ConsumableType.Hypothermy.ToString();
			titem.amount = Singleton<ConsumableManager>.Instance.GetHypothermyItemAmount();
			titem.delta = -1;
			titem.type = (int)TrackingItemType.TRACKING_ITEM_CONSUMABLE;
			list_item.Add(titem);
		}
		
		// track them
		{
			// The wallet event is sent even when both lists are empty, with an action such as
			// "s5_operation reward".
			string location = Constants.SLOT_REWARD;
			string screen = c_locationScreenSurgery;
			string action = levelDescription + " reward";
			SelriNex.Unity.Spil.Instance.TrackWalletInventoryEvent(location, screen, list_currency, list_item, action, null);
		}
	}
		
	/// <summary>
	/// Both Facebook methods send only the fixed string "facebook"; the player ID passed in is not
	/// part of the call.
	/// </summary>
	public void PlayerFBLoggedIn(string playerID)
	{
		SelriNex.Unity.Spil.Instance.TrackRegisterEvent("facebook");
	}
			
	public void PlayerFBShared(string playerID)
	{
		SelriNex.Unity.Spil.Instance.TrackShareEvent("facebook");
	}
		
	/// <summary>
	/// Sent as objectStateChanged on the user, with the new name inside changedProperties and as
	/// the log text.
	/// </summary>
	public void PlayerNewUserName(string playername)
	{
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("changedObject","user");
		map.Add("status","updated" );
		map.Add("reason","name change" );
		map.Add("changedProperties","userName: " + playername );
		map.Add("involvedParties",string.Empty);
		this.TrackEvent("objectStateChanged", map, playername);
	}
	
	/// <summary>
	/// changedProperties here is a nested map rather than a string, keyed with a trailing colon;
	/// reason stays "name change" even when only the logo differs.
	/// </summary>
	public void HospitalNameOrLogoUpdate(string hospitalname, string logoID)
	{
		Dictionary< string, object > changedProperties = new Dictionary< string, object >();
		changedProperties.Add("hospitalName:", hospitalname);
		changedProperties.Add("hospitalLogo:", logoID);
		
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("changedObject","hospital");
		map.Add("status","updated" );
		map.Add("reason","name change" );
		map.Add("changedProperties",changedProperties);
		map.Add("involvedParties",string.Empty);
		this.TrackEvent("objectStateChanged", map, hospitalname);
	}
	
	// here we distinguish between a main and a secondary mission.
	public void GameMissionStarted(string id, string eventTrackingId, AnalyticsManager.MissionTypeIdentifier missionType = AnalyticsManager.MissionTypeIdentifier.Main, ObjectiveFamily objectiveFamily = ObjectiveFamily.None, string objectiveId = null)
	{
		string eventName = string.Empty;
		// An eventTrackingId other than "NONE" is used verbatim as the level name; with "NONE" it
		// becomes id + "_mission" plus the suffix, so an Event mission "m2" gives
		// "m2_mission_event".
		if (eventTrackingId != "NONE")
		{
			eventName = eventTrackingId;
		}
		else
		{
			eventName = id + "_mission";
			
			string suffix = getMissionEventIdSuffix(missionType);
			if (suffix != string.Empty)
			{
				eventName += suffix;
			}			
		}

		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("level", eventName);

		string difficulty = string.Empty;
		// Difficulty is only a main/secondary split, so DailyGrind and Event missions are also
		// reported as "secondary".
		if (missionType == MissionTypeIdentifier.Main)
		{
			difficulty = "main";
		}
		else
		{
			difficulty = "secondary";
		}
		map.Add("difficulty", difficulty);
		
		// add the additional mission/level ID - this will help us to better identify the specific mission/level upon analytics analysis
		if (missionType != MissionTypeIdentifier.Main)
		{
			// The objectiveFamily enum name joins objectiveId with an underscore; a null
			// objectiveId leaves the family name with a trailing underscore.
			string levelId = objectiveFamily + "_" + objectiveId;
			map.Add("levelId", levelId);
		}
		
		TrackEvent("levelStart", map, eventName);
	}
	
	/// <summary>
	/// Builds the same level name, difficulty and levelId as GameMissionStarted so start and claim
	/// pair up, with endedSuccessful choosing levelComplete or levelFailed as the event name.
	/// </summary>
	public void GameMissionClaim(string id, string eventTrackingId, GroupType type, string[] reward, string[] amount, AnalyticsManager.MissionTypeIdentifier missionType = AnalyticsManager.MissionTypeIdentifier.Main, bool endedSuccessful = true, ObjectiveFamily objectiveFamily = ObjectiveFamily.None, string objectiveId = null)
	{
		string eventName = string.Empty;
		if (eventTrackingId != "NONE")
		{
			eventName = eventTrackingId;
		}
		else
		{
			eventName = id + "_mission";
			
			string suffix = getMissionEventIdSuffix(missionType);
			if (suffix != string.Empty)
			{
				eventName += suffix;
			}			
		}

		// track custom events
		Dictionary< string, object > map = new Dictionary< string, object >();

		string eventResult = endedSuccessful ? "levelComplete" : "levelFailed";

		map.Add("level", eventName);
		
		string difficulty = string.Empty;
		if (missionType == MissionTypeIdentifier.Main)
		{
			difficulty = "main";
		}
		else
		{
			difficulty = "secondary";
		}
		map.Add("difficulty", difficulty);
		
		// add the additional mission/level ID - this will help us to better identify the specific mission/level upon analytics analysis
		if (missionType != MissionTypeIdentifier.Main)
		{
			string levelId = objectiveFamily + "_" + objectiveId;
			map.Add("levelId", levelId);
		}
		
		TrackEvent(eventResult, map, eventName);
	}
	
	/// <summary>
	/// Only sku, transactionId and token reach TrackIAPPurchasedEvent.
	/// </summary>
	public void StoreHearts(string transactionId, string sku, string token, float price, float lprice, string lccode, int hearts)
	{
		// IAP in SPIL
		SelriNex.Unity.Spil.Instance.TrackIAPPurchasedEvent(sku, transactionId, token);
	}

	/// <summary>
	/// energy is cast to int, dropping the fraction, so 7.9 is sent as 7; reason and rarity go as
	/// enum names.
	/// </summary>
	public void StaffMoved(string staffName, StaffRank rarityName, float energy, StaffMovementReason reason, string location)
	{
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("reason", reason.ToString());
		map.Add("name", staffName);
		map.Add("location", location);
		map.Add("energy", (int)energy);
		map.Add("rarity", rarityName.ToString());
		TrackEvent("pawnMoved", map);
	}
	
	/// <summary>
	/// TrackLevelUpEvent gets the level as a string, the id and the training type name;
	/// PlayerLevelUp and ResearchTopicLevelUp use the same call with "User" or "ResearchTopic_" +
	/// topic id and a null third argument.
	/// </summary>
	public void CharactersTraining(string id, TrainingItemTypes type, int newlevel)
	{
		SelriNex.Unity.Spil.Instance.TrackLevelUpEvent(newlevel.ToString(), id, type.ToString());
	}
			
	public void PlayerLevelUp(int newLevel)
	{
		SelriNex.Unity.Spil.Instance.TrackLevelUpEvent(newLevel.ToString(), "User", null);
	}

	public void ResearchTopicLevelUp(int newLevel, string researchTopicId)
	{
		string typeId = "ResearchTopic_" + researchTopicId;
		SelriNex.Unity.Spil.Instance.TrackLevelUpEvent(newLevel.ToString(), typeId, null);
	}

	/// <summary>
	/// Remaining time is rounded to whole seconds before ReportAction builds a timedAction event.
	/// </summary>
	public void GameBoostStart(string boostId, GameBoostType gameBoostType, TimeSpan timeUntilEnd, float effectMultiplier)
	{
		int timeUntilEnd_int = Convert.ToInt32(timeUntilEnd.TotalSeconds);
		ReportAction("timedAction", boostId, gameBoostType.ToString(), timeUntilEnd_int, effectMultiplier);
	}
			
	/// <summary>
	/// actionName is used twice, as the event key and as the map key for timedActionName, so
	/// "timedAction" maps to the boost type name; numbers go as int and float, not strings.
	/// </summary>
	private void ReportAction(string actionName, string timedObjectName, string timedActionName, int secondsUntilFinished, float effectMultiplier)
	{
		// create custom event
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add(actionName, timedActionName);
		map.Add("timedObject", timedObjectName);
		map.Add("timeToFinish", secondsUntilFinished);
		map.Add("effectMultiplier", effectMultiplier);
		TrackEvent(actionName, map);
	}
	
	/// <summary>
	/// curr is sent as its numeric value in text, so cash becomes "3", while price stays an int.
	/// </summary>
	public void UsedEnergyRefill(RushCurrency curr, int price)
	{
		// create custom event
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("curr", ((int)curr).ToString());
		map.Add("price", price);
		TrackEvent("cha_rushed_energy", map);
	}
	
	public void UiElement(string id)
	{
		// create custom event
		Dictionary< string, object > map = new Dictionary< string, object >();
		map.Add("element", id);
		TrackEvent("uiElementClicked", map, id);
	}

	/// <summary>
	/// Uses mission-style level naming but with no type suffix, and is always reported as
	/// levelComplete with difficulty main.
	/// </summary>
	public void GamePassiveClaim(string id, string eventTrackingId, string[] reward, string[] amount)
	{
		string eventName = string.Empty;
		if (eventTrackingId != "NONE")
		{
			eventName = eventTrackingId;
		}
		else
		{
			eventName = id + "_mission";
		}

		Dictionary< string, object > map = new Dictionary< string, object >();
		
		string eventResult = "levelComplete";
		
		map.Add("level", eventName);
		map.Add("difficulty", "main");	// we don't care about the passive mission difficulty
		
		TrackEvent(eventResult, map, eventName);
	}
			
	/// <summary>
	/// Unlike the load timers this counts milliseconds and puts the int itself in the map, keeping
	/// the string only for the log; 1.5 s gives 1500.
	/// </summary>
	public void generalErrorTimeOut(TimeSpan elapsed, string pointInGame)
	{
		int elapsed_int = Convert.ToInt32(elapsed.TotalMilliseconds);
		string elapsed_string = elapsed_int.ToString();
		
		Dictionary<string, object> params_map = new Dictionary<string,object>();
		params_map.Add("timeElap", elapsed_int);
		params_map.Add("pointInGame", pointInGame);
		
		// create custom log
		string customLog = "timeElap = " + elapsed_string + " pointInGame = " + pointInGame;
		
		this.TrackEvent("timeoutDetected", params_map, customLog);
	}
			
	/// <summary>
	/// Start and end points derive from narrativeEntryId, so "7" gives narrativeScene7Start and
	/// narrativeScene7End; total_time is sent as the raw float.
	/// </summary>
	public void narrativeTime(string mission, bool is_start_nar, float total_time, int slides, int rush_state, string narrativeEntryId) 
	{
		Dictionary<string, object> params_map = new Dictionary<string,object>();
		
		string timeElapStart = "narrativeScene" + narrativeEntryId + "Start";
		string timeElapEnd = "narrativeScene" + narrativeEntryId + "End";
		
		params_map.Add("startPoint", timeElapStart);	
		params_map.Add("timeElap", total_time);
		
		params_map.Add("pointInGame", timeElapEnd);
		
		// create custom log
		string customLog = "timeElap = " + total_time + " startPoint = " + timeElapStart + " pointInGame = " + timeElapEnd;
		
		this.TrackEvent("timeElapLoad", params_map, customLog);
	}
	
	/// <summary>
	/// Fills milestoneDescription through the indexer, so eventId "ev1" and index 2 give
	/// eventMission_ev1_Milestone_2.
	/// </summary>
	public void MilestoneAchieved(string eventId, int milestoneIndex)
	{
		// track custom events
		Dictionary<string, object> map = new Dictionary<string, object>();
		
		string milestoneName = string.Format("eventMission_{0}_Milestone_{1}", eventId, milestoneIndex);
		map["milestoneDescription"] = milestoneName;
		
		TrackEvent("milestoneAchieved", map);
	}

	#endregion
}
