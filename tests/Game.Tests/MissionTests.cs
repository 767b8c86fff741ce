/*
 * Builds a fresh set of manager components on a reset engine loop for each test. It then drives
 * main missions, passive missions, tutorials, tool helpers, QTE buttons and reward parsing through
 * their public calls, and checks states, lists, wallet and reputation. Each test first writes its
 * data into DataManager maps, then calls startMissionData or startPassiveMissionData, then an
 * activation check; the tests expect states to exist only after that order. Time moves only
 * through setTimeFromServer, as offsets from a fixed start, so timers and repeat days come out as
 * exact numbers. Dispose clears the same static state the constructor clears, so the next test
 * starts from that state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// xUnit doesn't run tests of one collection in parallel. That matters here because setup writes
/// statics such as UsedStaffManager._usedStaffManager and the InitializationManager singleton
/// instance.
/// </summary>
[Collection("Engine")]
public class MissionTests : IDisposable
{
    /// <summary>
    /// Used both as the StaffConfigurationDataMap key and as the type of every staff member
    /// AddStaff creates, so the two always match.
    /// </summary>
    const string NurseType = "Nurse_Mission";
    /// <summary>
    /// Fixed UTC start fed to TimeManager. Tests move the clock by adding minutes or days to this
    /// value, so elapsed times in assertions are exact offsets from it.
    /// </summary>
    readonly DateTime _start = new DateTime(2026, 1, 10, 10, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// All these managers sit on one "Managers" object; the fields keep them so tests can call them
    /// directly.
    /// </summary>
    readonly DataManager _data;
    readonly TimeManager _time;
    readonly ProfileManager _profile;
    readonly MissionManager _missions;
    readonly PassiveMissionManager _passive;

    public MissionTests()
    {
        // Clears the engine loop and the static staff manager before any component is added,
        // matching what Dispose leaves behind.
        EngineLoop.Reset();
        UsedStaffManager._usedStaffManager = null;
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        var managers = new GameObject("Managers");
        _data = managers.AddComponent<DataManager>();
        _time = managers.AddComponent<TimeManager>();
        // The clock is set before the profile and mission managers are added, so none of them sees
        // any other time at creation.
        _time.setTimeFromServer(_start);
        _profile = managers.AddComponent<ProfileManager>();
        managers.AddComponent<AnalyticsManager>();
        managers.AddComponent<ConsumableManager>();
        managers.AddComponent<PopUpManager>();
        _missions = managers.AddComponent<MissionManager>();
        _passive = managers.AddComponent<PassiveMissionManager>();
        // A new LocalProfileData is assigned and loaded before any test touches Profile; mission,
        // passive mission, staff and tutorial state are all read back through it.
        _profile.LocalProfileData = new LocalProfileData();
        _profile.LocalProfileData.Load();
        // Gives levels 1 to 3 reputation requirements of 1000, 2000 and 3000; for example level 2
        // gets 2000.
        for (int level = 1; level <= 3; level++)
        {
            _data.PlayerLevelDataMap[level] = new PlayerLevelEntriesData { Level = level, Levelreputationrequirement = 1000 * level };
        }
    }

    /// <summary>
    /// Clears the same statics as the constructor, in the reverse order.
    /// </summary>
    public void Dispose()
    {
        UsedStaffManager._usedStaffManager = null;
        EngineLoop.Reset();
    }

    /// <summary>
    /// Reads the property on each use, so it always reflects the ProfileManager's current
    /// LocalProfileData.
    /// </summary>
    LocalProfileData Profile => _profile.LocalProfileData;

    /// <summary>
    /// Every mission built here appears in the list, with a Local, Up objective. A reward exists
    /// only when reputation is above zero, as parallel one-entry arrays; for example reputation 30
    /// gives type ["Reputation"] and amount ["30"]. Otherwise both arrays are empty and Hasaward is
    /// false. conditionId is passed through as given.
    /// </summary>
    static MissionDataEntriesData Mission(string id, ObjectiveFamily family, string objective, int amount, string conditionId = null, int reputation = 0)
    {
        return new MissionDataEntriesData
        {
            Entryid = id,
            Appearsinlist = true,
            Hasaward = reputation > 0,
            OBJECTIVEFAMILY = family,
            Objectiveid = objective,
            OBJECTIVEAMOUNTTYPE = ObjectiveAmountType.Local,
            OBJECTIVEAMOUNTDIRECTION = ObjectiveAmountDirection.Up,
            Objectiveamount = amount,
            Conditionid = conditionId,
            Missionrewardtype = reputation > 0 ? new[] { "Reputation" } : new string[0],
            Missionrewardamount = reputation > 0 ? new[] { reputation.ToString() } : new string[0],
            Eventtrackingid = "NONE",
        };
    }

    /// <summary>
    /// Failed surgeries are recorded too, so tests can check that a SurgeriesSucceed objective
    /// ignores them.
    /// </summary>
    void Surgery(OperationTypes type, bool failed)
    {
        Profile.addSurgeryData(new ProfileSurgeryData { type = type, failed = failed });
    }

    // Job: a main mission is listed, counts surgeries, waits for its prize and pays it on claim.
    [Fact]
    public void MainMissionProgressesCompletesAndPaysItsReward()
    {
        // Needs two successful Stitch surgeries and pays 30 reputation.
        _data.MissionDataMap["MI_A"] = Mission("MI_A", ObjectiveFamily.SurgeriesSucceed, "Stitch", 2, reputation: 30);
        // Surgeries done before the mission is taken don't count for it.
        Surgery(OperationTypes.Stitch, false);
        // The test expects startMissionData and then checkNewMissionsActivation to place MI_A in
        // the InList state.
        _missions.startMissionData();
        _missions.checkNewMissionsActivation(false);

        Assert.Equal(MissionStates.InList, _missions.MissionStatus["MI_A"].missionState);
        ProfileActiveMissionData active = Assert.Single(_missions.InListMissions);
        // Same object, not a copy: the manager's list is the profile's ListMissions, so list
        // changes made through the manager are the profile's own.
        Assert.Same(Profile.ListMissions, _missions.InListMissions);

        // Of these three, only the successful Stitch counts. The progress becomes 1 of 2, so 0.5;
        // the failed Stitch, the Tumor surgery and the earlier surgery add nothing.
        Surgery(OperationTypes.Stitch, false);
        Surgery(OperationTypes.Stitch, true);
        Surgery(OperationTypes.Tumor, false);
        Assert.False(_missions.checkMissionsCompletion(false));
        Assert.Equal(0.5f, _missions.getProgress(active));

        // The second success reaches 2 of 2. checkMissionsCompletion returns true on this call,
        // and the mission waits for its prize instead of paying at once.
        Surgery(OperationTypes.Stitch, false);
        Assert.True(_missions.checkMissionsCompletion(false));
        Assert.Equal(MissionStates.CompletedWaitPrize, _missions.MissionStatus["MI_A"].missionState);
        Assert.Equal(1, _missions.missionsReadyToClaim());
        Assert.True(_missions.MissionHasBeenCompleted("MI_A"));

        // Reputation is read before the claim so the assertion checks the exact 30 added.
        int reputation = _profile.GetReputation();
        bool done = false;
        // The callback has run by the time giveListMissionReward returns, as the next assertion
        // shows.
        _missions.giveListMissionReward(active, () => done = true);

        Assert.True(done);
        Assert.Equal(reputation + 30, _profile.GetReputation());
        // After paying, the mission leaves the list and is Killed both in the manager's status and
        // in the profile's MissionStates.
        Assert.Empty(_missions.InListMissions);
        Assert.True(_missions.MissionHasBeenKilled("MI_A"));
        Assert.Equal(MissionStates.Killed, Profile.MissionStates["MI_A"].missionState);
    }

    // Job: the season list. A mission waits for the one it needs; when an episode's missions are all
    // claimed the next episode opens, its missions come in and the season end pop-up is queued.
    [Fact]
    public void ConditionsAndSeasonEpisodesBringMissionsInOrder()
    {
        // C_A sits in episode 1 with no requirement, C_B in episode 1 after MI_A succeeds, and C_C
        // in episode 2.
        _data.ConditionsDataMap["C_A"] = new ConditionDataEntriesData { Entryid = "C_A", Containerepisode = 1 };
        _data.ConditionsDataMap["C_B"] = new ConditionDataEntriesData { Entryid = "C_B", Containerepisode = 1, Missionidssucceed = new[] { "MI_A" } };
        _data.ConditionsDataMap["C_C"] = new ConditionDataEntriesData { Entryid = "C_C", Containerepisode = 2 };
        _data.MissionDataMap["MI_A"] = Mission("MI_A", ObjectiveFamily.RushUpgrades, null, 1, "C_A");
        _data.MissionDataMap["MI_B"] = Mission("MI_B", ObjectiveFamily.RushUpgrades, null, 1, "C_B");
        _data.MissionDataMap["MI_C"] = Mission("MI_C", ObjectiveFamily.RushUpgrades, null, 1, "C_C");
        // Each season covers exactly one episode: S000 episode 1 and S001 episode 2.
        var first = new MissionSeasonsEntriesData { Entryid = "S000", Minimumepisodenumber = 1, Maximumepisodenumber = 1 };
        var second = new MissionSeasonsEntriesData { Entryid = "S001", Minimumepisodenumber = 2, Maximumepisodenumber = 2 };
        _data.MissionSeasonsDataMap["S000"] = first;
        _data.MissionSeasonsDataMap["S001"] = second;

        _missions.startMissionData();
        // The season is resolved before activation; the test expects CurrentSeasonData to be the
        // first season.
        _missions.updateSeasonEpisodeProgress();
        _missions.checkNewMissionsActivation(false);
        Assert.Same(first, _missions.CurrentSeasonData);
        // MI_B waits on MI_A, and MI_C waits because its condition belongs to episode 2.
        Assert.Equal(MissionStates.InList, _missions.MissionStatus["MI_A"].missionState);
        Assert.Equal(MissionStates.Dormant, _missions.MissionStatus["MI_B"].missionState);
        Assert.Equal(MissionStates.Dormant, _missions.MissionStatus["MI_C"].missionState);

        Profile.AddRushUpgrade();
        _missions.checkMissionsCompletion(false);
        _missions.giveListMissionReward(_missions.InListMissions.Find(m => m.id == "MI_A"), null);
        // One of the two episode-1 missions is claimed, so 1 / 2 = 0.5.
        Assert.Equal(0.5f, _missions.CurrentSeasonEpisodeProgress);
        // MI_B is listed by the claim itself, with no further checkNewMissionsActivation call.
        Assert.Equal(MissionStates.InList, _missions.MissionStatus["MI_B"].missionState);
        Assert.Equal(MissionStates.Dormant, _missions.MissionStatus["MI_C"].missionState);

        Profile.AddRushUpgrade();
        _missions.checkMissionsCompletion(false);
        _missions.giveListMissionReward(_missions.InListMissions.Find(m => m.id == "MI_B"), null);

        // With both episode-1 missions claimed, the profile moves to episode 2 and the change flag
        // is raised.
        Assert.Equal(2, Profile.CurrentMissionContainerEpisode);
        Assert.True(_missions.HasSeasonEpisodeChanged);
        // Keeps 0.5, the progress from before this last claim, not the finished episode's 1.
        Assert.Equal(0.5f, _missions.LastSeasonEpisodeProgress);
        // The current season follows the new episode, which brings MI_C in.
        Assert.Same(second, _missions.CurrentSeasonData);
        Assert.Equal(MissionStates.InList, _missions.MissionStatus["MI_C"].missionState);

        // The season-end pop-up is only queued by the episode change; this call issues the scene
        // load request the next assertion looks for.
        _missions.checkForQueuedSeasonEndPopUp();
        Assert.Contains("SeasonEndsPopUp", UnityEngine.SceneManagement.SceneManager.LoadRequests);
    }

    // Rule: a mission with repeats left goes back to Dormant on claim and returns only after its
    // repeat days; missions named to kill on finish end without pay.
    [Fact]
    public void RepeatingMissionReturnsAfterItsDaysAndKillsListedMissions()
    {
        // MI_R has one repeat with one day between, and it kills MI_X when finished.
        MissionDataEntriesData daily = Mission("MI_R", ObjectiveFamily.RushUpgrades, null, 1);
        daily.Repeatetimes = 1;
        daily.Daystorepeat = 1;
        daily.Missionstokillonfinish = new[] { "MI_X" };
        _data.MissionDataMap["MI_R"] = daily;
        // Needs 5 rush upgrades, so MI_X is still listed and unfinished when MI_R is claimed.
        _data.MissionDataMap["MI_X"] = Mission("MI_X", ObjectiveFamily.RushUpgrades, null, 5);
        _missions.startMissionData();
        _missions.checkNewMissionsActivation(false);
        Assert.Equal(2, _missions.InListMissions.Count);

        Profile.AddRushUpgrade();
        _missions.checkMissionsCompletion(false);
        // Claiming MI_R sends it back to Dormant because a repeat is left. MI_X is Killed without
        // any claim or pay, which empties the list.
        _missions.giveListMissionReward(_missions.InListMissions.Find(m => m.id == "MI_R"), null);

        Assert.Equal(MissionStates.Dormant, _missions.MissionStatus["MI_R"].missionState);
        Assert.Equal(MissionStates.Killed, _missions.MissionStatus["MI_X"].missionState);
        Assert.Empty(_missions.InListMissions);

        // At the same time as the claim, the repeat day hasn't passed, so activation leaves MI_R
        // dormant.
        _missions.checkNewMissionsActivation(false);
        Assert.Equal(MissionStates.Dormant, _missions.MissionStatus["MI_R"].missionState);

        // One day plus a minute, so the check lands past the one-day mark and not on it.
        _time.setTimeFromServer(_start.AddDays(1).AddMinutes(1));
        _missions.checkNewMissionsActivation(false);
        Assert.Equal(MissionStates.InList, _missions.MissionStatus["MI_R"].missionState);
        // The profile records repeatTimes as 1 once the mission has come back.
        Assert.Equal(1, Profile.MissionStates["MI_R"].repeatTimes);
    }

    // Job: a donation mission. It doesn't complete by counting; its call to action takes the
    // money from the wallet (or nothing when the wallet is short) and completes it; the claim pays
    // its money reward raised by the chosen staff's skill bonus.
    [Fact]
    public void DonationMissionCompletesThroughItsCallToActionAndPaysMoneyWithStaffBonus()
    {
        // The test requires the wallet to start with at least 50 soft currency after init.
        var slot = new GameObject("Slot").AddComponent<SlotManager>();
        slot.init();
        MissionDataEntriesData donation = Mission("MI_D", ObjectiveFamily.Donation, "SoftCurrency", 50);
        donation.Hasaward = true;
        // Overrides the builder's empty reward with 100 soft currency.
        donation.Missionrewardtype = new[] { "SoftCurrency" };
        donation.Missionrewardamount = new[] { "100" };
        _data.MissionDataMap["MI_D"] = donation;
        _missions.startMissionData();
        _missions.checkNewMissionsActivation(false);
        ProfileActiveMissionData active = Assert.Single(_missions.InListMissions);
        // The Donation family maps to the Donation call to action.
        Assert.Equal(CallToActionType.Donation, MissionManager.getCallToActionType(donation.OBJECTIVEFAMILY, donation.Objectiveid));

        int wallet = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);
        Assert.True(wallet >= 50);
        // The wallet could cover the 50, yet counting alone doesn't complete a donation.
        Assert.False(_missions.checkMissionsCompletion(false));
        // Asking for more than the wallet holds returns false and takes nothing, as the next line
        // checks.
        Assert.False(_missions.donationCallToAction("SoftCurrency", wallet + 1));
        Assert.Equal(wallet, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));

        // Runs the call to action for the objective id. It takes the objective amount of 50 from
        // the wallet and moves the mission to CompletedWaitPrize.
        _missions.TriggerCallToActionMethod(CallToActionType.Donation, false, donation.Objectiveid, donation);
        Assert.Equal(wallet - 50, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.Equal(MissionStates.CompletedWaitPrize, _missions.MissionStatus["MI_D"].missionState);

        // A staff bonus factor of 0.5 raises the 100 reward to 100 × 1.5 = 150.
        active.totalStaffSkillBonusFactor = 0.5f;
        _missions.giveListMissionReward(active, null);
        Assert.Equal(wallet - 50 + 150, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.True(_missions.MissionHasBeenKilled("MI_D"));
    }

    // Rule: Local objectives count the change since the mission was taken, Global the value itself;
    // Down counts a drop. Donation missions never complete by counting.
    [Fact]
    public void ObjectiveAmountTypesAndDirectionsCountAsConfigured()
    {
        // Collects whether checkCompletition marked the mission's data for saving.
        bool save = false;
        Profile.AddRushUpgrade();
        // Baseline for the Local check: the rush-upgrade count after one upgrade.
        int initial = MissionManager.getDataValue(ObjectiveFamily.RushUpgrades, null);
        int progress = 0;
        Profile.AddRushUpgrade();
        Profile.AddRushUpgrade();
        // Two upgrades since the baseline give progress 2 of 3, so the mission isn't complete yet.
        // initial, progress and save are all passed by ref and updated in place.
        Assert.False(_missions.checkCompletition("L", ObjectiveFamily.RushUpgrades, null, ObjectiveAmountType.Local, ObjectiveAmountDirection.Up, 3, ref initial, ref progress, ref save));
        Assert.Equal(2, progress);
        // Set because progress changed on this call.
        Assert.True(save);
        Profile.AddRushUpgrade();
        // A third upgrade since the baseline makes progress 3 of 3.
        Assert.True(_missions.checkCompletition("L", ObjectiveFamily.RushUpgrades, null, ObjectiveAmountType.Local, ObjectiveAmountDirection.Up, 3, ref initial, ref progress, ref save));

        int none = 0;
        int globalProgress = 0;
        // Global reads the value itself, and four upgrades were added in this test, meeting 4. The
        // zero baseline is passed as the initial value.
        Assert.True(_missions.checkCompletition("G", ObjectiveFamily.RushUpgrades, null, ObjectiveAmountType.Global, ObjectiveAmountDirection.Up, 4, ref none, ref globalProgress, ref save));
        // Down holds only when the value has fallen to the amount, and the count is above 3.
        Assert.False(_missions.checkCompletition("G", ObjectiveFamily.RushUpgrades, null, ObjectiveAmountType.Global, ObjectiveAmountDirection.Down, 3, ref none, ref globalProgress, ref save));
        // The player level here is at most 1, so Down with amount 1 holds.
        Assert.True(_missions.checkCompletition("G", ObjectiveFamily.PlayerLevel, null, ObjectiveAmountType.Global, ObjectiveAmountDirection.Down, 1, ref none, ref globalProgress, ref save));

        int donation = 0;
        // Even an amount of 0 doesn't complete a donation by counting.
        Assert.False(_missions.checkCompletition("D", ObjectiveFamily.Donation, "SoftCurrency", ObjectiveAmountType.Global, ObjectiveAmountDirection.Up, 0, ref none, ref donation, ref save));
    }

    /// <summary>
    /// Writes the nurse configuration with base energy 10, overwriting any earlier entry. It then
    /// adds an owned staff member with the given id and current energy and returns it.
    /// </summary>
    ProfileStaffData AddStaff(int id, float energy)
    {
        _data.StaffConfigurationDataMap[NurseType] = new StaffDataEntriesData
        {
            Stafftypeid = NurseType,
            STAFFRANK = StaffRank.NONE,
            STAFFCATEGORY = StaffCategory.NURSE,
            Energybase = 10,
        };
        var staff = new ProfileStaffData(id, NurseType, 0, 0, 0);
        staff.EnergyCurrentFloat = energy;
        Profile.StaffOwned.Add(staff);
        return staff;
    }

    // Rule: the slots before the first "NONE" each need a chosen staff member with the slot's full
    // energy; a mission needing no energy needs no spend.
    [Fact]
    public void StaffRequirementNeedsEverySlotFilledWithEnoughEnergy()
    {
        AddStaff(7, 4f);
        // The four arrays are parallel by slot index. The "NONE" in slot 1 ends the requirement,
        // so the "DOCTOR" slot after it needs no one.
        string[] staff = { "NURSE", "NONE", "DOCTOR" };
        int[] energy = { 5, 0, 5 };
        string[] skill = { "Max", "Max", "Max" };
        int[] level = { 0, 0, 0 };

        // -1 in every slot means no staff member is chosen.
        Assert.False(MissionManager.hasStaffAndEnergy(new[] { -1, -1, -1 }, staff, energy, skill, level));
        // Staff 7 has 4 energy, and the slot needs 5.
        Assert.False(MissionManager.hasStaffAndEnergy(new[] { 7, -1, -1 }, staff, energy, skill, level));
        // Needing exactly 4 passes, so having exactly the slot's energy is enough.
        energy[0] = 4;
        Assert.True(MissionManager.hasStaffAndEnergy(new[] { 7, -1, -1 }, staff, energy, skill, level));
        // No owned staff member has id 8.
        Assert.False(MissionManager.hasStaffAndEnergy(new[] { 8, -1, -1 }, staff, energy, skill, level));

        Assert.True(MissionManager.needsStaffEnergy(staff, energy));
        // The first slot is "NONE", so the later slot needing 5 doesn't count.
        Assert.False(MissionManager.needsStaffEnergy(new[] { "NONE", "NURSE" }, new[] { 0, 5 }));
    }

    /// <summary>
    /// A pharmacy mission at department level 1 or more. It lasts minutes, pays reputation, and
    /// needs no staff.
    /// </summary>
    static PassiveMissionEntriesData Passive(string id, float minutes, int reputation)
    {
        return new PassiveMissionEntriesData
        {
            Entryid = id,
            DEPARTMENTTYPE = DepartmentType.PHARMACY,
            Mindepartmentlevel = 1,
            Time = minutes,
            Rewardstype = new[] { "Reputation" },
            Rewardsamount = new[] { reputation.ToString() },
            Staff = new[] { "NONE" },
            Eventtrackingid = "NONE",
        };
    }

    // Job: a passive mission is listed, starts in a free department of its type, its timer runs
    // out, and the claim pays it.
    [Fact]
    public void PassiveMissionTimerRunsCompletesAndPays()
    {
        // One 10-minute mission paying 5 reputation.
        _data.PassiveMissionDataMap["PM1"] = Passive("PM1", 10f, 5);
        _passive.startPassiveMissionData();
        _passive.checkForActivation();
        ProfileProcessingPassiveMissionData mission = Assert.Single(_passive.InListMissions);
        Assert.Equal(PassiveMissionStates.InList, _passive.PassiveMissionStatus["PM1"].passiveMissionState);

        TimeSpan passed, total;
        // Before the mission starts, no time has passed and the total is the full 10 minutes.
        _passive.updatePassiveMissionData(mission, out passed, out total);
        Assert.Equal(TimeSpan.Zero, passed);
        Assert.Equal(TimeSpan.FromMinutes(10), total);

        // A department still under construction isn't an empty department, so the start fails.
        Profile.CreateNewDepartmentEntry(0, 3, DepartmentType.PHARMACY, "test");
        Assert.False(_passive.hasEmptyDepartment(_data.PassiveMissionDataMap["PM1"]));
        Assert.False(_passive.startPassiveMission(mission));
        Profile.FinishConstructionInDepartment(0, 3);
        // Once construction ends, the start succeeds and takes that department's room, number 3.
        Assert.True(_passive.startPassiveMission(mission));
        Assert.Equal(PassiveMissionStates.Processing, _passive.PassiveMissionStatus["PM1"].passiveMissionState);
        Assert.Equal(3, mission.roomNumber);

        // Four minutes in, the mission is still running. The elapsed time is checked as a range
        // rather than an exact value.
        _time.setTimeFromServer(_start.AddMinutes(4));
        Assert.False(_passive.checkMissionsCompletion());
        _passive.updatePassiveMissionData(mission, out passed, out total);
        Assert.InRange(passed.TotalMinutes, 3.9, 4.1);

        // Five seconds past the 10-minute timer.
        _time.setTimeFromServer(_start.AddMinutes(10).AddSeconds(5));
        Assert.True(_passive.checkMissionsCompletion());
        Assert.Equal(1, _passive.missionsReadyToClaim());

        int reputation = _profile.GetReputation();
        // The claim pays the 5 reputation, kills the mission, and removes it from the list.
        _passive.giveListMissionReward(mission);
        Assert.Equal(reputation + 5, _profile.GetReputation());
        Assert.Equal(PassiveMissionStates.Killed, Profile.PassiveMissionStates["PM1"].passiveMissionState);
        Assert.False(_passive.isMissionInList("PM1"));
    }

    // Rule: the chosen staff's empathy shortens the timer; a rush ends it at once; a running
    // mission can't be claimed and its room is busy for another mission.
    [Fact]
    public void PassiveMissionEmpathyRushAndBusyRoom()
    {
        _data.PassiveMissionDataMap["PM1"] = Passive("PM1", 10f, 5);
        _data.PassiveMissionDataMap["PM2"] = Passive("PM2", 10f, 5);
        // The only pharmacy is built and finished before activation.
        Profile.CreateNewDepartmentEntry(0, 3, DepartmentType.PHARMACY, "test");
        Profile.FinishConstructionInDepartment(0, 3);
        _passive.startPassiveMissionData();
        _passive.checkForActivation();
        ProfileProcessingPassiveMissionData mission = _passive.InListMissions.Find(m => m.id == "PM1");
        // Empathy 0.5 cuts the timer from 10 to 10 × 0.5 = 5 minutes.
        mission.totalEmpathySkillBonusFactor = 0.5f;

        TimeSpan passed, total;
        _passive.updatePassiveMissionData(mission, out passed, out total);
        Assert.Equal(TimeSpan.FromMinutes(5), total);

        Assert.True(_passive.startPassiveMission(mission));
        // PM1 holds the only pharmacy room, so PM2 has no empty department.
        Assert.False(_passive.hasEmptyDepartment(_data.PassiveMissionDataMap["PM2"]));

        int reputation = _profile.GetReputation();
        // Claiming a running mission pays nothing and leaves it in the list.
        _passive.giveListMissionReward(mission);
        Assert.Equal(reputation, _profile.GetReputation());
        Assert.True(_passive.isMissionInList("PM1"));

        // A rush with hard currency ends the timer at once and moves the mission to waiting for
        // its prize.
        _passive.rushPassiveMission(mission, 3, CurrencyTypes.HardCurrency);
        Assert.Equal(PassiveMissionStates.CompletedWaitPrize, _passive.PassiveMissionStatus["PM1"].passiveMissionState);
        _passive.giveListMissionReward(mission);
        Assert.Equal(reputation + 5, _profile.GetReputation());
        // After the claim, the room counts as empty again for PM2.
        Assert.True(_passive.hasEmptyDepartment(_data.PassiveMissionDataMap["PM2"]));
    }

    // Rule: a passive mission waiting on a main mission is listed as soon as that mission is done.
    [Fact]
    public void PassiveMissionWaitsForTheMainMissionItNeeds()
    {
        // C_P has no episode, and it needs MI_A to succeed.
        _data.ConditionsDataMap["C_P"] = new ConditionDataEntriesData { Entryid = "C_P", Missionidssucceed = new[] { "MI_A" } };
        _data.MissionDataMap["MI_A"] = Mission("MI_A", ObjectiveFamily.RushUpgrades, null, 1);
        PassiveMissionEntriesData passive = Passive("PM1", 10f, 5);
        passive.Conditionid = "C_P";
        _data.PassiveMissionDataMap["PM1"] = passive;
        // Both managers are started and then activated, main first; PM1 still waits on MI_A.
        _missions.startMissionData();
        _passive.startPassiveMissionData();
        _missions.checkNewMissionsActivation(false);
        _passive.checkForActivation();
        Assert.Equal(PassiveMissionStates.Dormant, _passive.PassiveMissionStatus["PM1"].passiveMissionState);

        // Only the main completion check runs here, not a claim and not
        // _passive.checkForActivation. Completing MI_A is still enough to list PM1.
        Profile.AddRushUpgrade();
        _missions.checkMissionsCompletion(false);
        Assert.Equal(PassiveMissionStates.InList, _passive.PassiveMissionStatus["PM1"].passiveMissionState);
        Assert.True(_passive.isMissionActive("PM1"));
    }

    // Job: a screen's tutorial opens the first time the screen loads, not again, and not while
    // tutorials are off; the help button shows it again.
    [Fact]
    public void TutorialShowsOnceOnScreenLoad()
    {
        var tutorials = new GameObject("Tutorials").AddComponent<TutorialManager>();
        var prefab = new GameObject("SurgeryTutorial");
        // The prefab is registered under the same path the tutorial data names in Tutorialpath.
        Resources.RegisterPrefab("Tutorials/Surgery", prefab);
        _data.TutorialDataMap[TutorialId.Surgery] = new TutorialDataData { TUTORIALID = TutorialId.Surgery, Tutorialpath = "Tutorials/Surgery" };

        // While tutorials are off, the request fails and doesn't mark the tutorial seen, since the
        // next request succeeds.
        Profile.UpdateCanDisplayTutorials(false);
        Assert.False(tutorials.RequestTutorialOnScreenLoad(TutorialId.Surgery));
        Profile.UpdateCanDisplayTutorials(true);
        Assert.True(tutorials.RequestTutorialOnScreenLoad(TutorialId.Surgery));
        // The seen flag is stored under the tutorial's name as a string.
        Assert.True(Profile.HasTutorialBeenSeen("Surgery"));
        Assert.False(tutorials.RequestTutorialOnScreenLoad(TutorialId.Surgery));
        // Store has no tutorial data, so it never opens.
        Assert.False(tutorials.RequestTutorialOnScreenLoad(TutorialId.Store));

        Assert.False(tutorials.DisplayTutorial(TutorialId.Store));
        // DisplayTutorial ignores the seen flag, so the help button reopens a tutorial already
        // seen.
        Assert.True(tutorials.DisplayTutorial(TutorialId.Surgery));
    }

    // Rule (surgery tool helpers): a helper shown during a surgery counts as used only once the
    // surgery ends; an abandoned surgery shows it again.
    [Fact]
    public void ToolHelpersCountAsUsedOnlyWhenTheSurgeryEnds()
    {
        // Registering a tool or drag tool only notes it; the profile isn't changed yet.
        _missions.RegisterToolUsage(2);
        _missions.RegisterDragToolUsage(1);
        Assert.False(Profile.IsToolAlreadyUsed(2, OperationTypes.Stitch));
        Assert.False(Profile.IsDragToolAlreadyUsed(1, OperationTypes.BoneFix));

        // These two calls write the noted usages into the profile, as happens when the surgery
        // ends.
        _missions.SetCurrentMissionsDragToolsUsage();
        _missions.SetCurrentMissionsToolsUsage();
        Assert.True(Profile.IsToolAlreadyUsed(2, OperationTypes.Stitch));
        Assert.True(Profile.IsDragToolAlreadyUsed(1, OperationTypes.BoneFix));
        // Tool 3 was never registered.
        Assert.False(Profile.IsToolAlreadyUsed(3, OperationTypes.Stitch));
    }

    /// <summary>
    /// Sets a private instance field by reflection. GetField with these flags doesn't find private
    /// fields declared on a base class; a name that isn't found gives null, and SetValue then
    /// throws NullReferenceException.
    /// </summary>
    static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// Creates a child object under parent and returns the new component on it.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // Job: a QTE button. A tap while its circle still shrinks is a miss and costs a life; a tap in
    // the window after it is a hit; letting the window run out is a miss.
    [Fact]
    public void QteButtonHitsOnlyInsideItsClickWindow()
    {
        // The loading screen is up, so the sound effects the QTE asks for are skipped.
        var boot = new GameObject("Boot");
        // The InitializationManager is given its loading screen logic and stored as the
        // Singleton's static instance, so code asking for the singleton gets this object.
        boot.SetActive(false);
        var init = boot.AddComponent<InitializationManager>();
        SetField(init, "_loadingScreenLogic", new GameObject("Loading").AddComponent<LoadingScreenLogic>());
        typeof(Singleton<InitializationManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, init);
        new GameObject("Audio").AddComponent<AudioManager>();
        // On easy, the circle shrinks for 1 s, then taps land in a 0.5 s window. A tap at 0.5 s is
        // a miss, a tap at 1 s is a hit, and 1 s plus 0.6 s passes 1.5 s with no tap, which is a
        // miss.
        _data.QteConfigMap["QteCircleReductionTimeEasy"] = 1f;
        _data.QteConfigMap["QteCircleClickTimeEasy"] = 0.5f;

        var hud = new GameObject("QteHud");
        // The HUD stays inactive while its private references are wired, and is activated only
        // after.
        hud.SetActive(false);
        var qteHud = hud.AddComponent<OperationQteHudLogic>();
        var life = Child<LifeLabelLogic>(hud, "Life");
        SetField(life, "_textLabel", Child<Text>(hud, "LifeText"));
        var feedback = Child<FeedbackLogic>(hud, "Feedback");
        SetField(feedback, "goodObj", Child<Animator>(hud, "Good"));
        SetField(feedback, "badObj", new GameObject("Bad"));
        SetField(feedback, "badTextureObj", new GameObject("BadTexture"));
        SetField(qteHud, "_lifeLabelLogic", life);
        SetField(qteHud, "_lifeAnimator", Child<Animator>(hud, "LifeAnimator"));
        SetField(qteHud, "_feedbackLogic", feedback);
        hud.SetActive(true);
        // Three lives, so each miss can be seen counting down.
        life.forceCurrentLife(3);

        var surgery = new GameObject("Surgery").AddComponent<SurgeryController>();
        // The QTE block reaches the HUD only through this controller.
        SetField(surgery, "_qteHudLogic", qteHud);
        SetField(surgery, "_hudLogic", surgery.gameObject.AddComponent<OperationHudLogic>());

        var buttonObject = new GameObject("Button");
        var button = buttonObject.AddComponent<QteButton>();
        button.myAnimator = buttonObject.AddComponent<Animator>();
        button.ClickColliderObject = new GameObject("Collider");
        button.perfectCircle = new GameObject("Perfect");
        button.circle = Child<RectTransform>(buttonObject, "Circle");
        button.innerCircle = Child<RectTransform>(buttonObject, "Inner");
        button.glow = Child<RectTransform>(buttonObject, "Glow");
        button.circleImage = button.circle.gameObject.AddComponent<Image>();
        button.innerCircleImage = button.innerCircle.gameObject.AddComponent<Image>();

        var block = new GameObject("Block").AddComponent<QteBlock>();
        SetField(block, "_surgeryController", surgery);
        // One part holding this button, 2 seconds for each of three difficulties, no end
        // animations, and "NONE" messages.
        block.qteParts = new[] { new QteBlock.QtePart { qte = button, timePerDifficulty = new[] { 2f, 2f, 2f }, endQteAnimator = new Animator[0],
            endQteAnimationName = new string[0], endCorrectMessage = "NONE", endFailedMessage = "NONE" } };
        block.endAnimators = new Animator[0];
        block.endAnimationNames = new string[0];
        block.endMessage = "NONE";
        // Ties the button to part 0 of the block.
        button.init(block, 0);

        // Each attempt starts with startQte, which restarts the button's timing.
        button.startQte(0);
        button.internalUpdate(0.5f);
        button.onClickButton();
        // The early tap takes a life, 3 → 2, and counts one error.
        Assert.Equal(2, life.getRemainingLife());
        Assert.Equal(1, life.getErrors());

        button.startQte(0);
        button.internalUpdate(1f);
        button.onClickButton();
        // A tap at exactly 1 s is inside the window, so no life is lost.
        Assert.Equal(2, life.getRemainingLife());

        button.startQte(0);
        button.internalUpdate(1f);
        button.internalUpdate(0.6f);
        // With no tap, the window ends, taking a life, 2 → 1, and a second error.
        Assert.Equal(1, life.getRemainingLife());
        Assert.Equal(2, life.getErrors());
    }

    // Rule: reward strings: training cards pay their configured points, staff and episode pieces
    // count one and keep their id, counted rewards parse the amount.
    [Fact]
    public void RewardAmountsAndIdsParseByType()
    {
        _data.TrainingConfigData["TC0007"] = new TrainingCardEntriesData { Trainingcardid = "TC0007", Amount = 25, TRAININGITEMTYPES = TrainingItemTypes.Skill };
        // A training card's amount comes from its configuration (25), not from the reward string.
        Assert.Equal(25, MissionManager.ParseRewardAmount(MissionRewardType.TrainingCardEntry, "TC0007"));
        Assert.Equal("TC0007", MissionManager.ParseRewardId(MissionRewardType.TrainingCardEntry, "TC0007"));
        // A staff reward counts 1 and keeps the string as its id.
        Assert.Equal(1, MissionManager.ParseRewardAmount(MissionRewardType.Staff, "Nurse_Barry"));
        Assert.Equal("Nurse_Barry", MissionManager.ParseRewardId(MissionRewardType.Staff, "Nurse_Barry"));
        Assert.Equal(150, MissionManager.ParseRewardAmount(MissionRewardType.SoftCurrency, "150"));
        // Counted rewards parse the number and have an empty id.
        Assert.Equal(string.Empty, MissionManager.ParseRewardId(MissionRewardType.SoftCurrency, "150"));
        // A card id missing from TrainingConfigData gives 0.
        Assert.Equal(0, MissionManager.ParseRewardAmount(MissionRewardType.TrainingCardEntry, "TC9999"));
    }

    // Rule: the indexed list the event missions are kept in: an item set again under its key
    // replaces the old one in place, in the order as in the lookup.
    [Fact]
    public void IndexedListReplacesAnItemSetAgainUnderItsKey()
    {
        var list = new IndexedList<string>();
        list.Add("a", "first");
        list.Add("b", "second");
        // Setting "a" again replaces the first item in place, so "a" stays ahead of "b".
        list["a"] = "again";
        Assert.Equal(new[] { "again", "second" }, list);
        // The key lookup returns the replaced value too.
        Assert.Equal("again", list["a"]);
    }
}
