/*
 * Tests staff training, energy regeneration, gacha draws and boxes, staff assignment, rush
 * pricing, research scaling, in-app purchases, store consumables and research nodes against the
 * game's managers. The constructor resets the engine loop, points its folders at a fresh temp
 * directory, clears the static UsedStaffManager field, creates a DataManager and TimeManager
 * pinned to a fixed start time, and seeds a nurse configuration with a two-row training table for
 * three stats. Each test then adds its own data and components on top of that shared setup. Time
 * moves only through SetNow and EngineLoop.Step or Run, and Dispose resets the static state and
 * deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// xUnit does not run tests of one collection in parallel, so the static EngineLoop and
/// UsedStaffManager._usedStaffManager are never touched by two of these tests at once.
/// </summary>
[Collection("Engine")]
public class StaffStoreTests : IDisposable
{
    /// <summary>
    /// Key under which the constructor stores the staff configuration; every ProfileStaffData in
    /// these tests is built with it, so all of them read Energybase 10 and the training rows below.
    /// </summary>
    const string NurseType = "Nurse_Test";
    readonly DataManager _data;
    readonly TimeManager _time;
    /// <summary>
    /// Fixed UTC instant the clock starts at; the expected times in the tests are offsets of it,
    /// such as an end time of _start plus 120 minutes.
    /// </summary>
    readonly DateTime _start = new DateTime(2026, 1, 10, 10, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens. xUnit builds a new class instance for
    /// each test, so each test gets its own folder.
    /// </summary>
    readonly string _temp = Path.Combine(Path.GetTempPath(), "StaffStoreTests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// CallerFilePath fills file with the path of this source file, and going up two levels from
    /// tests/Game.Tests reaches the repository root.
    /// </summary>
    static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    public StaffStoreTests()
    {
        // Reset runs first so frames, errors or objects left over from an earlier test do not leak
        // into this one.
        EngineLoop.Reset();
        Directory.CreateDirectory(_temp);
        // Gives the engine this test's temp folder and the MissionEvent/Resources folder under the
        // repository root; the first argument is left null.
        EngineLoop.SetFolders(null, _temp, Path.Combine(RepoRoot(), "MissionEvent", "Resources"));
        // Cleared so that no assignment made by an earlier test can still be reached through this
        // static field.
        UsedStaffManager._usedStaffManager = null;
        var managers = new GameObject("Managers");
        _data = managers.AddComponent<DataManager>();
        _time = managers.AddComponent<TimeManager>();
        // Pins the game clock to _start; tests move it only through SetNow.
        _time.setTimeFromServer(_start);

        // Rank NONE matters: the training rows below are stored in StaffTrainingConfigNone, and
        // Energybase 10 is the energy maximum a staff member has before any Dedication level.
        _data.StaffConfigurationDataMap[NurseType] = new StaffDataEntriesData
        {
            Stafftypeid = NurseType,
            STAFFRANK = StaffRank.NONE,
            STAFFCATEGORY = StaffCategory.NURSE,
            Energybase = 10,
        };
        // Each stat gets level 1 at 10 points with boost 2, and level 2 at 20 more points with
        // boost 5.
        foreach (TrainingItemTypes stat in new[] { TrainingItemTypes.Skill, TrainingItemTypes.Dedication, TrainingItemTypes.Empathy })
        {
            _data.StaffTrainingConfigNone[stat] = new List<StaffTrainingConfigEntriesData>
            {
                TrainingRow(stat, 1, 10, 2f),
                TrainingRow(stat, 2, 20, 5f),
            };
        }
    }

    /// <summary>
    /// Tear-down mirrors the constructor. An IOException while deleting the folder is swallowed, so
    /// a leftover file cannot fail a test that has already passed.
    /// </summary>
    public void Dispose()
    {
        UsedStaffManager._usedStaffManager = null;
        EngineLoop.Reset();
        try { Directory.Delete(_temp, true); } catch (IOException) { }
    }

    /// <summary>
    /// Builds one training row for rank NONE; level, cost and boost vary per call.
    /// </summary>
    static StaffTrainingConfigEntriesData TrainingRow(TrainingItemTypes stat, int level, int points, float boost)
    {
        return new StaffTrainingConfigEntriesData
        {
            STAFFRANK = StaffRank.NONE,
            TRAININGITEMTYPES = stat,
            Level = level,
            Pointsrequired = points,
            Boostgiven = boost,
        };
    }

    /// <summary>
    /// Only moves the TimeManager clock; tests follow it with EngineLoop.Step or Run so that
    /// per-frame updates act on the new time.
    /// </summary>
    void SetNow(DateTime now)
    {
        _time.setTimeFromServer(now);
    }

    // Job: train a stat. Points buy levels row by row; a Dedication level raises the energy maximum.
    [Fact]
    public void TrainingPointsBuyLevelsAndDedicationRaisesMaxEnergy()
    {
        var staff = new ProfileStaffData(1, NurseType, 0, 0, 0);
        // With no Dedication points, the maximum is just Energybase 10.
        Assert.Equal(10f, staff.EnergyMaximumFloat);

        // 25 points pass the first row's 10 but not 10 + 20 = 30, so the level is 1.
        staff.Skill += 25;
        Assert.Equal(1, staff.getCurrentLevelForTrainingStat(TrainingItemTypes.Skill));
        // 30 points now cover both rows, which shows the row costs add up rather than each being
        // checked alone.
        staff.Skill += 5;
        Assert.Equal(2, staff.getCurrentLevelForTrainingStat(TrainingItemTypes.Skill));
        // The boost is the current row's 5, not 2 + 5.
        Assert.Equal(5f, staff.getTrainingStatBoostForCurrentLevel(TrainingItemTypes.Skill));
        // A stat that got no points stays at level 0.
        Assert.Equal(0, staff.getCurrentLevelForTrainingStat(TrainingItemTypes.Empathy));

        // Dedication 10 reaches level 1 with boost 2, so after updateStaffEnergyMax the maximum is
        // 10 + 2 = 12.
        staff.Dedication = 10;
        staff.updateStaffEnergyMax(false);
        Assert.Equal(12f, staff.EnergyMaximumFloat);
        // The total for the top level is the sum of both rows, 10 + 20.
        Assert.Equal(30, _data.getTotalPointsForMaxStaffTrainingStat(StaffRank.NONE, TrainingItemTypes.Skill));
        // With index 1, the level-up id ends in 2 and is built from stat, rank and number.
        Assert.Equal("Skill_NONE_2", SlotManager.trainingLevelupId(TrainingItemTypes.Skill, StaffRank.NONE, 1));
    }

    // Job: staff energy comes back over time, in whole cycles, up to the maximum.
    [Fact]
    public void EnergyRegeneratesInWholeCyclesUpToTheMaximum()
    {
        var staff = new ProfileStaffData(1, NurseType, 0, 0, 0);
        // 10 - 8 = 2. Spending energy stamps the regeneration start with the current clock as a
        // UTC file time.
        staff.updateEnergy(-8);
        Assert.Equal(2f, staff.EnergyCurrentFloat);
        Assert.Equal(_start.ToFileTimeUtc(), staff.EnergyRegenerationStartTime);

        // 70 minutes with 20-minute cycles of 1 point: 3 cycles, the 10 minutes left carry over.
        Assert.True(staff.checkForEnergyRegenerationUpdate(_start.AddMinutes(70), 20 * 60, 1));
        // 2 + 3 cycles × 1 = 5.
        Assert.Equal(5f, staff.EnergyCurrentFloat);
        // The fourth cycle began at minute 60, so at minute 75 it is not complete; nothing is
        // added and the call returns false.
        Assert.False(staff.checkForEnergyRegenerationUpdate(_start.AddMinutes(75), 20 * 60, 1));
        // At minute 80 the cycle from minute 60 completes, giving 6. This shows the leftover 10
        // minutes were kept.
        Assert.True(staff.checkForEnergyRegenerationUpdate(_start.AddMinutes(80), 20 * 60, 1));
        Assert.Equal(6f, staff.EnergyCurrentFloat);

        // A day holds far more than the 4 cycles still needed, and energy stops at the maximum of
        // 10.
        Assert.True(staff.checkForEnergyRegenerationUpdate(_start.AddDays(1), 20 * 60, 1));
        Assert.Equal(10f, staff.EnergyCurrentFloat);
        Assert.True(staff.isAtFullEnergy());
    }

    /// <summary>
    /// Covers a clock that moves behind the stored regeneration start, and energy spending clamped
    /// at zero.
    /// </summary>
    [Fact]
    public void EnergyClockMovedBackRestartsTheCycleAndSpendingNeverGoesBelowZero()
    {
        var staff = new ProfileStaffData(1, NurseType, 0, 0, 0);
        // 10 - 4 leaves 6.
        staff.updateEnergy(-4);

        // A time before the stored start yields no cycles and returns false; the start is moved
        // back to that earlier time while energy stays 6.
        Assert.False(staff.checkForEnergyRegenerationUpdate(_start.AddHours(-2), 60, 1));
        Assert.Equal(_start.AddHours(-2).ToFileTimeUtc(), staff.EnergyRegenerationStartTime);
        Assert.Equal(6f, staff.EnergyCurrentFloat);

        // The amount is passed as a negative cost: 6 energy covers 6 but not 7.
        Assert.True(staff.hasEnoughEnergyToBeAssigned(-6, true));
        Assert.False(staff.hasEnoughEnergyToBeAssigned(-7, true));
        // Spending more than is left clamps at 0 instead of going negative.
        staff.updateEnergy(-50);
        Assert.Equal(0f, staff.EnergyCurrentFloat);
        // Uses the second parameter's default value. At 0 energy even a cost of 1 is refused.
        Assert.False(staff.hasEnoughEnergyToBeAssigned(-1));
    }

    // Job: a gacha roll picks a reward by weight; an entry of weight 0 is never drawn.
    [Fact]
    public void GachaDrawNeverPicksAZeroWeightEntry()
    {
        var logic = new GachaWeightedListLogic();
        // Only index 1 carries weight, so every draw must return 1.
        var onlySecond = new GachaInstancesData { Weightlist = new[] { 0, 7, 0 } };
        // A single entry always yields index 0.
        var single = new GachaInstancesData { Weightlist = new[] { 3 } };
        var counts = new int[2];
        var split = new GachaInstancesData { Weightlist = new[] { 1, 1 } };

        // 200 rounds, each drawing once from every list.
        for (int i = 0; i < 200; i++)
        {
            Assert.Equal(1, logic.GetGachaIndexByWeight(onlySecond));
            Assert.Equal(0, logic.GetGachaIndexByWeight(single));
            counts[logic.GetGachaIndexByWeight(split)]++;
        }
        // With fair, independent draws, the chance that one side of a 1:1 split never appears in
        // 200 draws is 2 × 0.5^200, so a failure points to the draw and not to luck.
        Assert.True(counts[0] > 0 && counts[1] > 0);
    }

    // Job: a recruitment box sells its entries in order and leaves the store after the last one,
    // unless it repeats its last entry.
    [Fact]
    public void GachaBoxLeavesTheStoreAfterItsLastEntryUnlessRepeatable()
    {
        // A non-repeatable box with two entries, GE1 then GE2.
        _data.GachaBoxesData["GBox1"] = new GachaBoxesData { Gachaboxid = "GBox1", Gachaentrydataarray = new[] { "GE1", "GE2" } };
        // The same length, but marked repeatable.
        _data.GachaBoxesData["GBox2"] = new GachaBoxesData { Gachaboxid = "GBox2", Gachaentrydataarray = new[] { "GE1", "GE3" }, REPEATEABLEGACHABOX = RepeateableGachaBox.YES };
        // Starts with no progression, so every box begins at 0.
        var profile = new LocalProfileData { GachaBoxesProgression = new Dictionary<string, int>() };

        // 0 of 2 entries sold, so the box is still available.
        Assert.False(profile.IsGachaBoxMaxProgressionReached("GBox1"));
        profile.SaveGachaBoxProgression("GBox1");
        Assert.Equal(1, profile.GetGachaBoxCurrentProgression("GBox1"));
        Assert.False(profile.IsGachaBoxMaxProgressionReached("GBox1"));
        profile.SaveGachaBoxProgression("GBox1");
        // The second save reaches 2 of 2 and the box counts as finished.
        Assert.True(profile.IsGachaBoxMaxProgressionReached("GBox1"));

        // Two saves on the repeatable box leave its progression at 1, on its last entry, and it
        // never reports the end.
        profile.SaveGachaBoxProgression("GBox2");
        profile.SaveGachaBoxProgression("GBox2");
        Assert.False(profile.IsGachaBoxMaxProgressionReached("GBox2"));
        Assert.Equal(1, profile.GetGachaBoxCurrentProgression("GBox2"));

        // A box id the data does not list counts as finished.
        Assert.True(profile.IsGachaBoxMaxProgressionReached("UnknownBox"));
    }

    // Job: pick staff for a slot. A member busy on one task is refused for another until released
    // by the same kind of task.
    [Fact]
    public void BusyStaffIsRefusedUntilReleasedByTheSameKindOfTask()
    {
        // The owned list holds only staff id 4, the member assigned below.
        var profiles = new GameObject("Profile").AddComponent<ProfileManager>();
        profiles.LocalProfileData.StaffOwned = new List<ProfileStaffData> { new ProfileStaffData(4, NurseType, 0, 0, 0) };
        // Read after the constructor cleared the static field, so these checks start with no
        // assignments.
        var used = UsedStaffManager.Instance;

        Assert.True(used.Add(4, StaffAssignationType.SecondaryMission, "SM01"));
        // A second task is refused while the first holds the member, and the stored assignment
        // keeps the first id.
        Assert.False(used.Add(4, StaffAssignationType.SecondaryMission, "SM02"));
        Assert.Equal("SM01", used.GetStaffAsignationData(4).id);
        Assert.True(used.IsBusy(4, StaffAssignationType.SecondaryMission));
        // IsBusy with a type answers only for that kind of task.
        Assert.False(used.IsBusy(4, StaffAssignationType.ResearchNode));

        // Releasing with the wrong kind of task fails, and the member stays busy for the type-free
        // check.
        Assert.False(used.Remove(4, StaffAssignationType.ResearchNode));
        Assert.True(used.IsBusy(4));
        Assert.True(used.Remove(4, StaffAssignationType.SecondaryMission));
        Assert.False(used.IsBusy(4));
        // Once released, the assignment data reports type None.
        Assert.Equal(StaffAssignationType.None, used.GetStaffAsignationData(4).type);
    }

    // Rushing a running process: the price follows the hours left, rounded up, and the end is reported once.
    [Fact]
    public void RushCostFollowsTheTimeLeftAndEndsOnce()
    {
        var calculator = new GameObject("Rush").AddComponent<ProportionalCostLogic>();
        var costs = new List<int>();
        var ends = 0;
        TimeSpan lastLeft = TimeSpan.MaxValue;
        // Records each reported cost and checks that the currency passed to Init comes back
        // unchanged.
        calculator.UpdateCostAction = (cost, currency) => { costs.Add(cost); Assert.Equal(CurrencyTypes.HardCurrency, currency); };
        calculator.UpdateSecondsAction = left => lastLeft = left;
        calculator.EndAction = () => ends++;

        // Init reports a cost at once. The asserted values match 10 per hour left: 5400 s is 1.5
        // h, giving 15, and later 3600 s gives 10.
        calculator.Init(7200f, TimeSpan.FromSeconds(5400), 10, CurrencyTypes.HardCurrency);
        Assert.Equal(new List<int> { 15 }, costs);

        // With one-second frames, Run(1800) covers the 1800 s that take 5400 down to 3600.
        EngineLoop.FrameTime = 1f;
        try
        {
            // While stopped, no cost is reported even though time passes.
            calculator.StopUpdating();
            EngineLoop.Run(1800);
            Assert.Single(costs);
            // Restarting reports at once a cost for the time now left, 1 h, giving 10.
            calculator.RestartUpdating();
            Assert.Equal(10, costs[costs.Count - 1]);
            Assert.True(lastLeft <= TimeSpan.FromSeconds(3600));

            // 3700 frames exceed the 3600 s left, so the process ends. The end callback fires once
            // despite the extra 100 frames, and the final cost is 0.
            EngineLoop.Run(3700);
            Assert.Equal(1, ends);
            Assert.Equal(0, costs[costs.Count - 1]);
            Assert.Equal(TimeSpan.Zero, lastLeft);
        }
        finally
        {
            // Puts back 30 frames per second even when an assert above fails.
            EngineLoop.FrameTime = 1f / 30f;
        }
    }

    // Research trees: leveled values read the tree level's row, levels past the top read the top row.
    [Fact]
    public void ResearchScaleAboveTheTopLevelReadsTheTopRow()
    {
        _data.TreeLevelScaleDataMap[1] = new TreeLevelScaleDataEntriesData { Treelevel = 1, Currencycost = 0.5f };
        _data.TreeLevelScaleDataMap[2] = new TreeLevelScaleDataEntriesData { Treelevel = 2, Currencycost = 1.5f };
        // Besides levels 1 and 2, a row is stored under the repeat token.
        _data.TreeLevelScaleDataMap[ResearchTreeLevelManager.LevelRepeatToken] = new TreeLevelScaleDataEntriesData { Treelevel = ResearchTreeLevelManager.LevelRepeatToken, Currencycost = 9f };
        var levels = new GameObject("Research").AddComponent<ResearchTreeLevelManager>();
        levels.StartResearchData();

        // The repeat-token row is not counted as a level; the top level is 2.
        Assert.Equal(2, levels.MaxTreeLevel);
        // Level 0 has no row and yields 0.
        Assert.Equal(0f, levels.GetCappedMultiplier(ResearchTreeScale.CurrencyCost, 0));
        Assert.Equal(0.5f, levels.GetCappedMultiplier(ResearchTreeScale.CurrencyCost, 1));
        // Level 5 is above the top level 2, so it reads row 2's 1.5.
        Assert.Equal(1.5f, levels.GetCappedMultiplier(ResearchTreeScale.CurrencyCost, 5));
        // The repeat multiplier reads the token row directly.
        Assert.Equal(9f, levels.GetRepeatMultiplier(ResearchTreeScale.CurrencyCost));
    }

    // Job: buy with real money. An unpaid or badly signed purchase grants nothing; a paid one waits,
    // unconfirmed, until the game is ready to grant it.
    [Fact]
    public void IapGrantsNothingWithoutAValidPaidReceipt()
    {
        // The SDK component collects the events checked after the declined purchase.
        var sdk = new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        var go = new GameObject("IAP");
        // Unity defers Awake of components added to an inactive object until it is activated, so
        // the private config can be set before IAPManager starts.
        go.SetActive(false);
        var iap = go.AddComponent<IAPManager>();
        // Reflection sets the private product list to one consumable, hc_pack_1.
        typeof(IAPManager).GetField("_iapInitializationConfig", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(iap, new[] { new IAPManager.IAPConfig { Iapid = "hc_pack_1", ProductType = ProductType.Consumable } });
        go.SetActive(true);
        // Initialization is not synchronous; it completes only after frames run.
        Assert.False(iap.IsInitialized());
        EngineLoop.Run(2);
        Assert.True(iap.IsInitialized());

        int granted = 0;
        iap.onProcessPurchaseSuccess = () => granted++;

        // The test store declines the next purchase, so the purchase fails, nothing is granted and
        // an iapFailed event is sent.
        TestStore.ApproveNextPurchase(false);
        iap.PurchaseProductByID("hc_pack_1");
        EngineLoop.Run(3);
        Assert.Equal(0, granted);
        Assert.Contains(sdk.Events, e => e.name == "iapFailed");

        // Even an approved purchase grants nothing and confirms nothing within these frames, and
        // no error is logged.
        TestStore.ApproveNextPurchase(true);
        iap.PurchaseProductByID("hc_pack_1");
        EngineLoop.Run(3);
        Assert.Equal(0, granted);
        Assert.Empty(TestStore.Confirmed);
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: buy a consumable in the store. The price leaves the wallet, a timed effect bought while
    // active is extended from its end, and it expires once the game clock passes that end.
    [Fact]
    public void StoreInsuranceIsPaidFromTheWalletAndExtendsTheRunningEffect()
    {
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        var slot = new GameObject("Slot").AddComponent<SlotManager>();
        // init must run before prices, wallet or inventory are read.
        slot.init();
        var profiles = new GameObject("Profile").AddComponent<ProfileManager>();
        // One empty descriptor is added for each ConsumableType value below Max.
        profiles.LocalProfileData.ConsumablesList = new List<ConsumableDescriptor>();
        for (int i = 0; i < (int)ConsumableType.Max; i++)
        {
            profiles.LocalProfileData.ConsumablesList.Add(new ConsumableDescriptor());
        }
        var consumables = new GameObject("Consumables").AddComponent<ConsumableManager>();
        // Duration 60 works as minutes here: two purchases put the end 120 minutes after _start.
        var offer = new StoreOfferConsumableEntriesData
        {
            Offerid = "StoreConsumable_Insurance",
            CONSUMABLETYPE = ConsumableType.Insurance,
            Amount = 1,
            Duration = 60,
            Effectamount = 0.5f,
        };

        int price;
        CurrencyTypes currency;
        // The price comes from the slot's bundle for this offer id, not from the offer data.
        slot.getBundlePrice(offer.Offerid, out price, out currency);
        int wallet = slot.getCurrencyAmount(currency);
        // The wallet must cover two purchases, because the offer is bought twice.
        Assert.True(price > 0 && wallet >= 2 * price);

        // buyBundle takes the payment and OnStoreOfferAccepted applies the effect; the test needs
        // both calls for one purchase.
        slot.buyBundle(offer.Offerid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);
        consumables.OnStoreOfferAccepted(offer, false);
        Assert.Equal(wallet - price, slot.getCurrencyAmount(currency));
        Assert.True(consumables.IsInsuranceEffectActive());
        Assert.Equal(1, slot.getItemAmount("Insurance"));

        slot.buyBundle(offer.Offerid, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);
        consumables.OnStoreOfferAccepted(offer, false);
        Assert.Equal(wallet - 2 * price, slot.getCurrencyAmount(currency));
        var insurance = profiles.LocalProfileData.GetConsumableDescriptor(ConsumableType.Insurance);
        // The clock has not moved, so the second purchase extends from the running end, 60 + 60 =
        // 120 minutes, not from now.
        Assert.Equal(_start.AddMinutes(120), DateTime.FromFileTimeUtc(insurance.effectEndFileTime));

        // Minute 119 is before the end, and one frame keeps the effect active.
        SetNow(_start.AddMinutes(119));
        EngineLoop.Step();
        Assert.True(consumables.IsInsuranceEffectActive());
        // Minute 121 is past the end. After a frame the effect is off and its amount is back to 0.
        SetNow(_start.AddMinutes(121));
        EngineLoop.Step();
        Assert.False(consumables.IsInsuranceEffectActive());
        Assert.Equal(0, profiles.LocalProfileData.GetConsumableDescriptor(ConsumableType.Insurance).Amount());
    }

    // Job: research a node. Starting spends its resources and currency and runs its boost; when the
    // boost runs out the node waits for its prize; the claim completes it, records the topic path
    // in the saved profile and opens the next node. Unmet costs start nothing.
    [Fact]
    public void ResearchNodeRunsItsBoostThenIsClaimedAndOpensTheNextNode()
    {
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        var slot = new GameObject("Slot").AddComponent<SlotManager>();
        slot.init();
        var profiles = new GameObject("Profile").AddComponent<ProfileManager>();
        profiles.LocalProfileData.PlayerRankAndLevel = new PlayerRankView.PlayerRankAndLevel { Level = 1, Rank = 1 };
        new GameObject("Consumables").AddComponent<ConsumableManager>();
        new GameObject("Analytics").AddComponent<AnalyticsManager>();
        var boosts = new GameObject("Boosts").AddComponent<GameBoostsManager>();
        var topics = new GameObject("Topics").AddComponent<ResearchTopicManager>();
        var nodes = new GameObject("Nodes").AddComponent<ResearchNodeManager>();
        var levels = new GameObject("Levels").AddComponent<ResearchTreeLevelManager>();

        // Tree level-up and research replay are switched off for this test.
        _data.GeneralDataMap[GeneralDataEntriesId.EnableTreeLevelUp] = new GeneralDataData { Stringvalue = "False" };
        _data.GeneralDataMap[GeneralDataEntriesId.EnableResearchReplayability] = new GeneralDataData { Stringvalue = "False" };
        // Level 1 gets all-zero scales, and the stat-cap token row gets 100000 for every value.
        foreach (int level in new[] { 1, ResearchTreeLevelManager.StatCapLevelToken })
        {
            float cap = level == 1 ? 0f : 100000f;
            _data.TreeLevelScaleDataMap[level] = new TreeLevelScaleDataEntriesData
            {
                Treelevel = level, Staffenergy = cap, Currencycost = cap, Reputationreward = cap,
                Staffskilllevel = new[] { cap, cap, cap }, Resourceamountrequired = new[] { cap, cap, cap },
                Gameboostpercent = new[] { cap, cap, cap }, Gameboosttime = new[] { cap, cap, cap },
            };
        }
        // Timespan 60 works as minutes here: the node is still processing at minute 30 and done at
        // minute 61.
        _data.BoostsDataMap["Boost_R"] = new GameBoostsDataEntriesData { Entryid = "Boost_R", Name = "Boost_R", Desc = "", GAMEBOOSTTYPE = GameBoostType.PatientsGenerator, Timespan = 60, Effectmultiplier = 1.5f };
        _data.ResearchTopicDataMap["T1"] = new ResearchTopicDataEntriesData
        {
            Entryid = "T1", Rootnodeid = "N1", Endnodeids = new[] { "N2" }, Departmenttypeunlock = new string[0],
            Departmentlevelunlock = new int[0], Rewardtypes = new[] { "HardCurrency" }, Rewardamounts = new[] { "10" },
        };
        // N1 is the root; N2 depends on N1. Each costs 50 currency and 1 of the first resource.
        foreach (string id in new[] { "N1", "N2" })
        {
            _data.ResearchNodesDataMap[id] = new ResearchNodesDataEntriesData
            {
                Entryid = id, Topicid = "T1", Boostid = "Boost_R", Currencycost = 50, Resourceamountrequired = new[] { 1, 0, 0 },
                Nodedependencyid = id == "N1" ? new string[0] : new[] { "N1" }, Nodebranchconfiguration = new[] { "Right" },
                Staff = new string[0], Staffenergyrequired = new int[0], Staffskillrequired = new string[0], Staffskilllevelrequired = new int[0],
            };
        }

        // Each manager loads its data, then nodes and topics run post-initialization in this
        // order.
        boosts.startBoostsData();
        topics.StartResearchData();
        nodes.StartResearchData();
        levels.StartResearchData();
        nodes.OnPostInitialization();
        topics.OnPostInitialization();
        // N1 has no dependency and is listed; N2 stays dormant until N1 is completed.
        Assert.Equal(ResearchNodeStates.InList, nodes.ResearchNodeStatus["N1"].researchNodeState);
        Assert.Equal(ResearchNodeStates.Dormant, nodes.ResearchNodeStatus["N2"].researchNodeState);

        // What the detail screen creates for a topic and node first opened in this session.
        profiles.LocalProfileData.saveResearchTopicProfileData("T1", new ProfileResearchTopicData("T1"));
        var running = new ProfileResearchNodeData(nodes.ResearchNodeStatus["N1"]);
        profiles.LocalProfileData.saveResearchNodeProfileData("N1", running);

        // Item id of the resource N1 needs.
        string bloodbag = SlotManager.researchItemId(ResearchResourceType.Bloodbag);
        int softCurrency = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);
        // With no bloodbag the start is refused, and neither currency nor state changes.
        Assert.False(nodes.StartResearchNode(running));
        Assert.Equal(softCurrency, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.Equal(ResearchNodeStates.InList, nodes.ResearchNodeStatus["N1"].researchNodeState);

        slot.changeInventory(bloodbag, 1, PlayerDataUpdateReasons.Collection, Constants.SLOT_STORE);
        // Starting the node and starting its boost are separate calls, and both must succeed.
        Assert.True(nodes.StartResearchNode(running) && boosts.StartGameBoost("Boost_R", 1));
        // The 50 cost was taken as soft currency, and the single bloodbag was used up.
        Assert.Equal(softCurrency - 50, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.Equal(0, slot.getItemAmount(bloodbag));
        Assert.Equal(ResearchNodeStates.Processing, running.nodeState);
        // A node that is still processing cannot be claimed.
        Assert.False(nodes.ClaimResearchNode(running));

        // Minute 30 is inside the 60-minute boost, so the frames leave the node processing.
        SetNow(_start.AddMinutes(30));
        EngineLoop.Run(30);
        Assert.Equal(ResearchNodeStates.Processing, running.nodeState);
        // Minute 61 is past the boost's end, and the node moves to waiting for its prize.
        SetNow(_start.AddMinutes(61));
        EngineLoop.Run(30);
        Assert.Equal(ResearchNodeStates.CompletedWaitPrize, running.nodeState);

        // The claim completes N1 and records it as the topic's completed path.
        Assert.True(nodes.ClaimResearchNode(running));
        Assert.Equal(ResearchNodeStates.Completed, running.nodeState);
        Assert.Equal(new[] { "N1" }, profiles.LocalProfileData.ListResearchTopics["T1"].currentCompletedPath);
        // The tree must be refreshed before N2 leaves Dormant and becomes InList.
        nodes.UpdateTreeByTopicId("T1");
        Assert.Equal(ResearchNodeStates.InList, nodes.ResearchNodeStatus["N2"].researchNodeState);
        // No error was logged during the whole flow.
        Assert.Empty(EngineLoop.Errors);
    }
}
