/*
 * Runs the hospital game's managers, rooms and mission events in-process on a stepped engine loop.
 * Each test builds the manager objects and scene links that a loaded scene would otherwise
 * provide. The constructor resets the shared loop, points it at a fresh temp folder and the
 * repository's resources, and sets one second per frame, so running N frames advances game time
 * and coroutine waits by N seconds. The tests call the helpers in a fixed order: data maps and
 * optional managers first, then BuildHospital, then the rooms, then startSimulation, then run
 * time. Each test ends by asserting the loop logged no errors, and Dispose puts the frame time
 * back and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using static Start.Boot;
using UnityEngine.UI;

/// <summary>
/// Under xUnit, test classes in the same collection never run in parallel. That matters here
/// because EngineLoop, the singletons and the clock are static state that each test resets and
/// reuses.
/// </summary>
[Collection("Engine")]
public class HospitalTests : IDisposable
{
    /// <summary>
    /// This staff configuration key is registered in the constructor with a base energy of 10.
    /// AddRoom gives every staff member it creates this type, so every room's staff lookup resolves
    /// to this one entry.
    /// </summary>
    const string StaffType = "Doctor_Test";
    /// <summary>
    /// A new GUID per instance gives each test its own save folder, so no test reads files another
    /// test wrote. Dispose deletes the folder recursively.
    /// </summary>
    readonly string _temp = Path.Combine(Path.GetTempPath(), "HospitalTests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// A fixed UTC start at 09:00 keeps every timed assertion independent of the machine's clock.
    /// The event tests move the clock from here to past the 10:00 change-day time.
    /// </summary>
    readonly DateTime _start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
    readonly DataManager _data;
    readonly TimeManager _time;
    readonly ProfileManager _profiles;

    /// <summary>
    /// CallerFilePath is filled in with this source file's path at compile time. Going two levels
    /// up from its folder therefore reaches the repository root, whatever the working directory is
    /// when tests run.
    /// </summary>
    static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    public HospitalTests()
    {
        // Reset runs before anything else, so objects, errors and frames left by a previous test
        // in the collection are cleared.
        EngineLoop.Reset();
        Directory.CreateDirectory(_temp);
        // The third folder is the MissionEvent resources folder, read straight from the
        // repository's source tree.
        EngineLoop.SetFolders(null, _temp, Path.Combine(RepoRoot(), "MissionEvent", "Resources"));
        // At one second per frame, EngineLoop.Run(n) moves the game clock and coroutine waits
        // forward by n seconds. Every timing assertion below relies on this.
        EngineLoop.FrameTime = 1f;
        // DataManager, TimeManager and ProfileManager share one GameObject. Later helpers add
        // further managers to the same object through _data.gameObject.
        var managers = new GameObject("Managers");
        _data = managers.AddComponent<DataManager>();
        _time = managers.AddComponent<TimeManager>();
        _profiles = managers.AddComponent<ProfileManager>();
        // The clock is set before the profile loads and before any helper reads CurrentTime, such
        // as AddRoom's construction start stamp.
        SetNow(_start);
        _data.StaffConfigurationDataMap[StaffType] = new StaffDataEntriesData
        {
            Stafftypeid = StaffType,
            STAFFRANK = StaffRank.NONE,
            STAFFCATEGORY = StaffCategory.DOCTOR,
            Energybase = 10,
        };
        // Load runs first, and only then is StaffOwned replaced with an empty list. This leaves
        // the staff that AddRoom adds, one per room, as the only staff in the profile.
        _profiles.LocalProfileData.Load();
        _profiles.LocalProfileData.StaffOwned = new List<ProfileStaffData>();
    }

    public void Dispose()
    {
        // The frame time goes back to 1/30 s before the reset, so whatever runs next in the
        // collection is not left at one second per frame.
        EngineLoop.FrameTime = 1f / 30f;
        EngineLoop.Reset();
        Directory.Delete(_temp, true);
    }

    /// <summary>
    /// This moves the game clock by setting the time manager's server time. Tests call it mid-test
    /// to jump hours or days without running frames.
    /// </summary>
    void SetNow(DateTime now)
    {
        _time.setTimeFromServer(now);
    }

    // ---- the hospital view as the scene would hold it: controller, flow manager, grid ----

    class Hospital
    {
        /// <summary>
        /// All three components live on one HospitalView GameObject, and BuildHospital links them
        /// to each other.
        /// </summary>
        public HospitalMainViewController Controller;
        public HospitalFlowManager Flow;
        public DepartmentGridLogic Grid;
    }

    /// <summary>
    /// Adds the simulation, boost and mission managers, then resets the profile to a single empty
    /// wing 0 with no owned departments, with its simulation time set to the test start. It then
    /// creates the view and links controller, flow and grid, and initialises the flow and the
    /// simulation. Data maps, the wallet and audio are set up before this call in every test.
    /// AddRoom, called afterwards, registers rooms into the grid and the wing 0 map made here.
    /// </summary>
    Hospital BuildHospital()
    {
        var managers = _data.gameObject;
        managers.AddComponent<HospitalSimulationManager>();
        // The boost test adds its BoostsDataMap entry before calling BuildHospital, and so before
        // this call.
        managers.AddComponent<GameBoostsManager>().startBoostsData();
        var missions = managers.AddComponent<MissionManager>();
        // The diagnostic and alert missions are not done yet, so no warning bubbles are shown.
        missions.MissionStatus[string.Empty] = new MissionStatus { id = string.Empty, missionState = MissionStates.InList };
        // The single empty dictionary becomes wing 0, the only wing. AddRoom keys each department
        // in it by room number.
        _profiles.DepartmentsByWingMap.Clear();
        _profiles.DepartmentsByWingMap.Add(new Dictionary<int, ProfileDepartmentData>());
        // The owned-department list is replaced through its field name, so DepartmentsOwned starts
        // empty and holds only what AddRoom adds.
        Set(_profiles.LocalProfileData, "_departmentsOwned", new List<ProfileDepartmentData>());
        // The saved simulation time is the same start the clock holds, so the two agree when the
        // simulation starts.
        _profiles.LocalProfileData.SaveHospitalSimulationTime(_start);

        var view = new GameObject("HospitalView");
        var hospital = new Hospital
        {
            Controller = view.AddComponent<HospitalMainViewController>(),
            Flow = view.AddComponent<HospitalFlowManager>(),
            Grid = view.AddComponent<DepartmentGridLogic>(),
        };
        // The controller's flow, grid and HUD fields are filled by field name with what a scene
        // would link in the inspector. The grid is then pointed back at the controller.
        Set(hospital.Controller, "_flowManager", hospital.Flow);
        Set(hospital.Controller, "_gridLogic", hospital.Grid);
        Set(hospital.Controller, "_playerHudLogic", view.AddComponent<PlayerTopBarLogic>());
        Set(hospital.Grid, "_sceneController", hospital.Controller);
        // Flow.Init comes after the linking, so the flow manager receives a controller whose grid
        // and flow fields are already set.
        hospital.Flow.Init(hospital.Controller);
        // The simulation manager is reached through its singleton, the same instance the tests
        // later use for startSimulation.
        Singleton<HospitalSimulationManager>.Instance.init();
        return hospital;
    }

    /// <summary>
    /// Builds one department the way the grid would. That means a GameObject holding the container,
    /// department logic and the TRoom behaviour, a separate UI config with every group and label,
    /// level-1 data, and a profile entry with one staff member, all linked together. The profile
    /// goes into the wing 0 map and the owned list, and the container into the grid list, so the
    /// flow and simulation find it. Two calls with the same gridIndex get the same room number, and
    /// the second replaces the first in the wing 0 map.
    /// </summary>
    DepartmentObjectLogic AddRoom<TRoom>(Hospital hospital, int gridIndex, DepartmentType type, DepartmentLogicType logicType, int staffId,
        bool underConstruction = false)
        where TRoom : RoomBehaviourBase
    {
        var go = new GameObject(type.ToString());
        var container = go.AddComponent<DepartmentContainerLogic>();
        var department = go.AddComponent<DepartmentObjectLogic>();
        var room = go.AddComponent<TRoom>();

        // The UI config lives on its own GameObject. Each group, text, slider and time label is
        // created so the room's UI updates have an object to act on.
        var ui = new GameObject("RoomUi").AddComponent<DepartmentUiConfig>();
        ui.roomUiActiveGroup = new GameObject("Active");
        ui.roomUiWarningGroup = new GameObject("Warning");
        ui.roomUiCycleGroup = new GameObject("Cycle");
        ui.roomUiActiveCollectedGroup = new GameObject("Collected");
        ui.roomUiActiveCollectedValue = new GameObject("CollectedValue").AddComponent<Text>();
        ui.cycleTimeText = new GameObject("CycleTime").AddComponent<Text>();
        // The cycle time text is parented under the cycle group, so deactivating that group also
        // hides the text in the hierarchy.
        ui.cycleTimeText.transform.SetParent(ui.roomUiCycleGroup.transform);
        ui.cycleTimeSlider = new GameObject("CycleSlider").AddComponent<Slider>();
        ui.efficiencyLogic = ui.gameObject.AddComponent<DepartmentEfficiencyLogic>();
        Set(ui.efficiencyLogic, "_staffEnergyNotification", new List<Image> { null });
        var slotIcon = new GameObject("SlotIcon").AddComponent<Image>();
        slotIcon.transform.SetParent(new GameObject("Slot").transform);
        Set(ui.efficiencyLogic, "_efficiencySlotIcons", new List<Image> { slotIcon });
        ui.roomUiBuildingGroup = new GameObject("Building");
        ui.buildingLabelTimeLogic = ui.roomUiBuildingGroup.AddComponent<TimeLabelLogic>();
        ui.buildingLabelTimeLogic.TextLabel = new GameObject("BuildingTime").AddComponent<Text>();

        // Each array holds one entry, the level-1 value, which matches the _currentLevel of 1 set
        // below. The 20 s Buildingdelay is the build time the expansion floor test waits out with
        // 22 s of frames.
        var data = new DepartmentDataEntriesData
        {
            DEPARTMENTTYPE = type,
            DEPARTMENTLOGICTYPE = logicType,
            Logicentryid = type.ToString(),
            Staffenergyconsumption = new[] { 0f },
            Buildingdelay = new[] { 20f },
        };
        // The room number is derived from the grid index and keys both the wing 0 map and the
        // profile, so the grid position and the saved department agree.
        int roomNumber = DepartmentGridLogic.GetRoomNumberFromGrid(gridIndex);
        var profile = new ProfileDepartmentData(0, roomNumber, type);
        profile.StaffData.Add(staffId);
        // Each room gets its own staff member of the shared test type. The given id appears both
        // in the department's staff list and in the owned staff list.
        _profiles.LocalProfileData.StaffOwned.Add(new ProfileStaffData(staffId, StaffType, 0, 0, 0));
        _profiles.DepartmentsByWingMap[0][roomNumber] = profile;
        _profiles.LocalProfileData.DepartmentsOwned.Add(profile);

        // The container and the department are linked both ways, as the grid would leave them
        // after placing a room.
        Set(container, "_gridLogic", hospital.Grid);
        Set(container, "_gridIndex", gridIndex);
        Set(container, "_wingIdx", 0);
        Set(container, "_currentDepartment", department);
        hospital.Grid.DepartmentContainerList.Add(container);

        Set(department, "_roomBehaviour", room);
        Set(department, "_departmentType", type);
        Set(department, "_container", container);
        Set(department, "_departmentData", data);
        Set(department, "_uiConfig", ui);
        Set(department, "_populationLogicHandler", go.AddComponent<DepartmentPopulationLogic>());
        Set(department, "_profileDepartmentData", profile);
        Set(department, "_currentLevel", 1);
        // The room starts at level 1 in EfficiencyIdle. The construction or efficiency call after
        // Init moves it into its first real state.
        Set(department, "_state", DepartmentState.EfficiencyIdle);
        Set(department, "_departmentRoomObj", new GameObject("RoomMesh"));
        // The construction start is stamped as a UTC file time from the clock's current time
        // before Init runs, so the build timer counts from the moment of the call.
        if (underConstruction)
            profile.ConstructionStartTime = _time.CurrentTime.ToFileTimeUtc();

        // Init runs before either branch below, so both the construction path and the efficiency
        // path act on an initialised room.
        room.Init(department, data, 100f, 1, ui);
        if (underConstruction)
            department.SetOnConstructionState();
        else
            // Staff in the room: efficiency is worked out and the room starts working, as a room's Init does.
            department.UpdateStaffEfficiency();
        return department;
    }

    // One engine frame per second of game time: the game clock and the coroutines' waits move together.
    void RunSeconds(int seconds)
    {
        // Run takes a frame count. It equals seconds only while FrameTime stays at 1.
        EngineLoop.Run(seconds);
    }

    /// <summary>
    /// Sets up logic data for the three room kinds, one level each. Reception makes a patient every
    /// 10 s and holds 2. The examination room treats one patient per 20 s and banks 100 per cycle,
    /// up to 3 cycles. The ward has 1 bed and frees it 30 s after it is taken. Tests edit single
    /// fields of these entries afterwards, so it runs before those edits.
    /// </summary>
    void AddLogicData()
    {
        _data.PatientGeneratorDataMap["RECEPTION"] = new PatientGeneratorEntriesData
        {
            Entryid = "RECEPTION", Staffslots = new[] { 1 }, Patientlapsesecs = new[] { 10f }, Patientcapacity = new[] { 2 }, Upgradedelayssecs = new[] { 60f },
        };
        _data.CashGeneratorDataMap["EXAMINATION_ROOM"] = new CashGeneratorEntriesData
        {
            Entryid = "EXAMINATION_ROOM", Staffslots = new[] { 1 }, Patientlapsesecs = new[] { 20f }, Cashgenerated = 100,
            Accumulationcycles = new[] { 3 }, Upgradedelayssecs = new[] { 60f },
        };
        _data.CashLimiterDataMap["WARD"] = new CashLimiterEntriesData
        {
            Entryid = "WARD", Staffslots = new[] { 1 }, Patientlapsesecs = new[] { 30f }, Bedsamount = new[] { 1 }, Upgradedelayssecs = new[] { 60f },
        };
    }

    // Job: rooms produce cash over time. The waiting area makes patients, the examination room treats
    // one per cycle and banks its cash once the ward gives the patient a bed; the ward frees a bed per
    // cycle.
    [Fact]
    public void PatientsFlowFromWaitingAreaThroughTreatmentToWardBeds()
    {
        AddLogicData();
        Hospital hospital = BuildHospital();
        // Grid indexes 0, 1 and 2 give the three rooms different room numbers, and staff ids 1 to
        // 3 give each room its own staff member.
        DepartmentObjectLogic waiting = AddRoom<PatientGeneratorRoom>(hospital, 0, DepartmentType.RECEPTION, DepartmentLogicType.PatientGenerator, 1);
        DepartmentObjectLogic exam = AddRoom<CashGeneratorRoom>(hospital, 1, DepartmentType.EXAMINATION_ROOM, DepartmentLogicType.CashGenerator, 2);
        DepartmentObjectLogic ward = AddRoom<CashLimiterRoom>(hospital, 2, DepartmentType.WARD, DepartmentLogicType.CashLimiter, 3);
        // The simulation starts only after all rooms are added, so the flow counts their capacity
        // and beds.
        Singleton<HospitalSimulationManager>.Instance.startSimulation();

        // The expected totals are the reception's capacity of 2 and the ward's single bed, and
        // nobody is waiting before any frame runs.
        Assert.Equal(2, hospital.Flow.TotalPatientsAmount);
        Assert.Equal(1, hospital.Flow.TotalBedsAmount);
        Assert.Equal(0, hospital.Flow.CurrentPatientsAmount);

        RunSeconds(12);
        // The first patient is made after 10 s and taken into treatment at once.
        Assert.Equal(0, hospital.Flow.CurrentPatientsAmount);
        Assert.Equal(0, exam.ProfileDepartmentData.InternalNumber);

        // By 37 s, the treatment that began at 10 s ended at 30 s (a 20 s lapse) while the bed was
        // free, so 100 cash was banked once.
        RunSeconds(25);
        // The treatment ended: the patient lies in the ward's only bed and one cycle of cash is banked.
        Assert.Equal(1, hospital.Flow.OccupiedBedsAmount);
        Assert.Equal(0, hospital.Flow.BedsUnoccupied);
        Assert.Equal(1, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(100, exam.RoomBehaviour.GetCurrentResourceGenerated());

        // By 55 s, the second treatment (30 s to 50 s) has ended. The bed has been taken since 30
        // s, so the banked count stays at 1 and the room reports a capacity warning.
        RunSeconds(18);
        // The second treatment ended at 50 s but the ward is full: the cash waits for a bed.
        Assert.Equal(1, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(RoomDiagnosticWarning.Capacity, exam.GetLastDiagnosticWarning());

        // By 65 s, the bed taken at 30 s has been freed at 60 s (30 s lapse). This counts one
        // discharge, lets the waiting cash bank for a count of 2, and fills the bed again.
        RunSeconds(10);
        // The ward discharged its patient at 60 s; the waiting treatment took the bed and banked.
        Assert.Equal(1, _profiles.LocalProfileData.PatientsDischarged);
        Assert.Equal(2, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(1, hospital.Flow.OccupiedBedsAmount);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Sets up what the soft-currency wallet and collect button use: an SDK object, the slot
    /// manager with init run, analytics, and active input. The slot manager is returned so tests
    /// can read balances before and after a payout.
    /// </summary>
    SlotManager AddWallet()
    {
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        var slot = _data.gameObject.AddComponent<SlotManager>();
        slot.init();
        _data.gameObject.AddComponent<AnalyticsManager>();
        _data.gameObject.AddComponent<InputManager>().ActivateInput();
        return slot;
    }

    // The sound effects the rooms play: the audio manager plays once the boot has hidden its loading screen.
    void AddAudio()
    {
        var boot = new GameObject("Boot");
        boot.SetActive(false);
        var init = boot.AddComponent<InitializationManager>();
        // The loading screen object is also inactive. Both it and the ready flag are assigned by
        // field name, so the audio manager finds initialization finished.
        var loading = new GameObject("Loading");
        loading.SetActive(false);
        Set(init, "_loadingScreenLogic", loading.AddComponent<LoadingScreenLogic>());
        Set(init, "_isInitializationReady", true);
        // The boot object stays inactive, so its own start-up does not run; the game finds it as the one instance.
        typeof(Singleton<InitializationManager>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, init);
        // AudioManager is added last, after the singleton already points at the prepared
        // InitializationManager.
        _data.gameObject.AddComponent<AudioManager>();
    }

    // The scene's effect pool with one coin effect, and the top bar's soft currency counter it flies to.
    VFX AddCoinEffect(Hospital hospital)
    {
        // Needs a built hospital, because it adds the top bar and an input camera to the
        // controller's object. The single coin effect starts inactive under the pool object that
        // InitForScene takes as the scene pool. The soft currency attractor is the transform the
        // coins fly to.
        _data.gameObject.AddComponent<VFXPoolManager>();
        var effects = _data.gameObject.AddComponent<VFXManager>();
        var pool = new GameObject("VFXPool");
        var coins = new GameObject("Coins").AddComponent<VFX>();
        coins.vfxId = VFXId.SoftCurrency;
        coins.transform.SetParent(pool.transform);
        // The effect starts inactive, so seeing it active later shows that the collect took it
        // from the pool.
        coins.gameObject.SetActive(false);
        effects.InitForScene(pool);

        var topBar = hospital.Controller.gameObject.AddComponent<HospitalTopBarLogic>();
        var attractor = new VFXManager.UIVfXAttractor
        {
            Type = VFXManager.UIVfXAttractor.AttractorType.SoftCurrency,
            Attractor = new GameObject("SoftCurrencyCounter").transform,
        };
        Set(topBar, "_currencyVfxAttractors", new List<VFXManager.UIVfXAttractor> { attractor });
        Set(hospital.Controller, "_hudLogic", topBar);
        Set(hospital.Controller, "_inputCameraLogic", hospital.Controller.gameObject.AddComponent<InputCamera>());
        return coins;
    }

    // Job: collect cash. A treatment room banks up to its accumulation limit, then waits; the
    // collect pays everything banked into the soft currency wallet and starts the room again.
    [Fact]
    public void TreatmentRoomBanksUpToItsLimitAndCollectingPaysAndRestartsIt()
    {
        AddLogicData();
        // Five beds mean the ward never blocks the examination room's banking in this test.
        _data.CashLimiterDataMap["WARD"].Bedsamount = new[] { 5 };
        SlotManager slot = AddWallet();
        AddAudio();
        Hospital hospital = BuildHospital();
        AddRoom<PatientGeneratorRoom>(hospital, 0, DepartmentType.RECEPTION, DepartmentLogicType.PatientGenerator, 1);
        DepartmentObjectLogic exam = AddRoom<CashGeneratorRoom>(hospital, 1, DepartmentType.EXAMINATION_ROOM, DepartmentLogicType.CashGenerator, 2);
        AddRoom<CashLimiterRoom>(hospital, 2, DepartmentType.WARD, DepartmentLogicType.CashLimiter, 3);
        Singleton<HospitalSimulationManager>.Instance.startSimulation();
        // The balance is read after startup, so only the collect's payout shows in the difference.
        int wallet = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);

        // Cycles end at 30, 50 and 70 s; the third fills the room (3 cycles).
        RunSeconds(95);
        Assert.Equal(3, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(300, exam.RoomBehaviour.GetCurrentResourceGenerated());
        Assert.Equal(TimeSpan.Zero, exam.RoomBehaviour.GetWorkingCycleTimeLeft());

        // The coins fly from the room to the soft currency counter: one pooled effect, put back
        // into the pool once it has played.
        VFX coins = AddCoinEffect(hospital);
        exam.OnCollectCashButtonClick();
        // Three cycles of 100 each pay 300 into the wallet, and the banked count, InternalNumber,
        // drops back to 0.
        Assert.Equal(wallet + 300, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.True(coins.gameObject.activeSelf);
        Assert.Contains(coins.gameObject, Singleton<VFXPoolManager>.Instance.activePool);
        Assert.Equal(0, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(300, _profiles.LocalProfileData.CashFromDepartments);

        // In the 25 s after the collect, the restarted room finishes one 20 s cycle, and the coin
        // effect has played and returned to the pool.
        RunSeconds(25);
        Assert.Equal(1, exam.ProfileDepartmentData.InternalNumber);
        Assert.True(exam.RoomBehaviour.canDoCollectClick());
        Assert.False(coins.gameObject.activeSelf);
        Assert.DoesNotContain(coins.gameObject, Singleton<VFXPoolManager>.Instance.activePool);
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: a boost runs for its time. While a patient-generator boost runs, the waiting area makes
    // patients twice as fast; when it expires the manager ends it and the room goes back to its pace.
    [Fact]
    public void PatientGeneratorBoostSpeedsTheWaitingAreaUntilItExpires()
    {
        AddLogicData();
        // A capacity of 50 keeps the waiting area from filling during the 92 s this test runs, so
        // the patient count reflects pace alone.
        _data.PatientGeneratorDataMap["RECEPTION"].Patientcapacity = new[] { 50 };
        // A multiplier of 0.5 on the 10 s lapse gives one patient every 5 s while the boost runs.
        _data.BoostsDataMap["BOOST_PATIENTS"] = new GameBoostsDataEntriesData
        {
            Entryid = "BOOST_PATIENTS", GAMEBOOSTTYPE = GameBoostType.PatientsGenerator, Effectmultiplier = 0.5f, Timespan = 1f,
        };
        // Tree level scale entries for level 1 and the stat-cap token are registered before
        // StartResearchData runs.
        _data.TreeLevelScaleDataMap[1] = new TreeLevelScaleDataEntriesData { Treelevel = 1, Gameboostpercent = new[] { 0f, 0f, 0f } };
        _data.TreeLevelScaleDataMap[ResearchTreeLevelManager.StatCapLevelToken] = new TreeLevelScaleDataEntriesData
        {
            Treelevel = ResearchTreeLevelManager.StatCapLevelToken, Gameboostpercent = new[] { 1f, 1f, 1f },
        };
        _data.gameObject.AddComponent<ResearchTreeLevelManager>().StartResearchData();
        AddWallet();
        Hospital hospital = BuildHospital();
        DepartmentObjectLogic waiting = AddRoom<PatientGeneratorRoom>(hospital, 0, DepartmentType.RECEPTION, DepartmentLogicType.PatientGenerator, 1);
        Singleton<HospitalSimulationManager>.Instance.startSimulation();
        GameBoostsManager boosts = Singleton<GameBoostsManager>.Instance;

        Assert.True(boosts.StartGameBoost("BOOST_PATIENTS", 0));
        // A second start of the same boost returns false while the first is running.
        Assert.False(boosts.StartGameBoost("BOOST_PATIENTS", 0));
        RunSeconds(31);
        // Over 31 s at one patient per 5 s, patients arrive at 5, 10, 15, 20, 25 and 30 s, which
        // makes 6.
        Assert.Equal(6, hospital.Flow.CurrentPatientsAmount);

        RunSeconds(31);
        Assert.False(boosts.IsBoostActive(GameBoostType.PatientsGenerator));
        Assert.True(boosts.IsGameBoostCompleted("BOOST_PATIENTS"));
        // Patients made around the moment the boost expires are not counted exactly, so the count
        // at 62 s is read here as the base.
        int patients = hospital.Flow.CurrentPatientsAmount;

        RunSeconds(30);
        // Back at one patient per 10 s, 30 s adds exactly 3.
        Assert.Equal(patients + 3, hospital.Flow.CurrentPatientsAmount);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Builds a reward tier of event EV1 that is reached at the given score and pays the given soft
    /// currency amount, held as a string as in the data tables.
    /// </summary>
    static EventRewardsByTierDataEntriesData Tier(string id, int score, string amount)
    {
        return new EventRewardsByTierDataEntriesData { Eventid = "EV1", Id = id, Score = score, Missionrewardtype = "SoftCurrency", Missionrewardamount = amount };
    }

    /// <summary>
    /// Builds a finished event mission whose rewards are 10 soft currency and the given event
    /// reputation. AddEventScore adds that reputation to the event score.
    /// </summary>
    static MissionEvent.MissionStatus EventMission(int eventReputation)
    {
        return new MissionEvent.MissionStatus
        {
            id = "EM1",
            missionData = new EventMissionDataEntriesData
            {
                Missionrewardtype = new[] { "SoftCurrency", "EventReputation" },
                Missionrewardamount = new[] { "10", eventReputation.ToString() },
            },
        };
    }

    /// <summary>
    /// Adds the wallet, mission and popup managers and the data an event uses: a 10:00 change-day
    /// time, the EV1 schedule with MI010 as its unlock mission, and two tiers. Tier 1 pays 50 at a
    /// score of 100, and tier 2 pays 500 at 250. MI010 starts InList, meaning not done, and tests
    /// set it to Killed to count it as done.
    /// </summary>
    SlotManager AddEventData()
    {
        SlotManager slot = AddWallet();
        _data.gameObject.AddComponent<MissionManager>();
        _data.gameObject.AddComponent<PopUpManager>();
        _data.GeneralDataMap[GeneralDataEntriesId.ChangeDayTime] = new GeneralDataData { Stringvalue = "10:00" };
        _data.EventScheduleDataMap["EV1"] = new EventScheduleDataEntriesData
        {
            Id = "EV1", Startdate = "2026-03-02", Enddate = "2026-03-05", Narrativeids = new string[0], Missionidtostart = "MI010",
        };
        _data.EventRewardsByTierDataMap["EV1"] = new Dictionary<string, EventRewardsByTierDataEntriesData>
        {
            { "TIER_2", Tier("TIER_2", 250, "500") },
            { "TIER_1", Tier("TIER_1", 100, "50") },
        };
        _profiles.LocalProfileData.MissionStates["MI010"] = new ProfileMissionData { missionState = MissionStates.InList };
        return slot;
    }

    // Job: the mission event. It starts once its unlock mission is done and its dates are open,
    // event missions add their reputation to its score, each tier reached is paid once when claimed,
    // and it ends on its end date.
    [Fact]
    public void MissionEventRunsOnItsScheduleAndPaysEachTierOnce()
    {
        SlotManager slot = AddEventData();
        var events = _data.gameObject.AddComponent<MissionEvent.MissionEventManager>();
        var milestones = new List<string>();
        // The listeners are attached before Initialize, so milestone and end events raised during
        // later frames are all recorded.
        events.OnMilestoneReached += reward => milestones.Add(reward.Id);
        string ended = null;
        events.OnEventEnd += status => ended = status.Id;

        events.Initialize();
        // At 09:00 the 10:00 change-day time has not passed, so no event is current.
        RunSeconds(2);
        Assert.Null(events.CurrentEvent);

        // Opened at 10:00, but the unlock mission is not done yet.
        SetNow(_start.AddHours(1).AddSeconds(5));
        RunSeconds(2);
        Assert.Null(events.CurrentEvent);

        // Marking the unlock mission Killed lets the next frames start the event and create its
        // profile entry.
        _profiles.LocalProfileData.MissionStates["MI010"].missionState = MissionStates.Killed;
        RunSeconds(2);
        Assert.True(events.IsAnyEventActive);
        Assert.Equal("EV1", events.CurrentEvent.status.Id);
        Assert.True(_profiles.LocalProfileData.ProfileMissionEventData.ContainsKey("EV1"));

        int wallet = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);
        // A score of 120 reaches only tier 1 at 100, and the points to the next tier are 250 − 120
        // = 130.
        Assert.Equal(120, events.AddEventScore(EventMission(120)));
        Assert.Equal(new[] { "TIER_1" }, milestones);
        Assert.Equal(MissionEvent.EventRewardState.NotEarned, events.CurrentEvent.rewardsManager.EventRewards["TIER_2"].state);
        Assert.Equal(130, events.CurrentEvent.playerProgress.PointsToNextReward);

        // The wallet rises by exactly 50, tier 1's amount, so AddEventScore itself did not pay the
        // mission's 10 soft currency.
        Assert.Equal(1, events.CurrentEvent.ClaimAllPendingRewards());
        Assert.Equal(wallet + 50, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.Equal(MissionEvent.EventRewardState.Claimed, events.CurrentEvent.rewardsManager.EventRewards["TIER_1"].state);
        Assert.Equal(new List<string> { "TIER_1" }, _profiles.LocalProfileData.ProfileMissionEventData["EV1"].EventEarnedRewards);
        // A second claim pays nothing, because tier 1 is already Claimed.
        Assert.Equal(0, events.CurrentEvent.ClaimAllPendingRewards());

        // A score of 120 + 200 = 320 passes 250, which reaches tier 2. Claiming it adds 500, for
        // 550 above the first balance.
        Assert.Equal(320, events.AddEventScore(EventMission(200)));
        Assert.Equal(new[] { "TIER_1", "TIER_2" }, milestones);
        Assert.Equal(1, events.CurrentEvent.ClaimAllPendingRewards());
        Assert.Equal(wallet + 550, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));

        // The clock jumps to five seconds past 10:00 on the schedule's end day, so the next frames
        // end the event and move it to PreviousEvent.
        SetNow(new DateTime(2026, 3, 5, 10, 0, 5, DateTimeKind.Utc));
        RunSeconds(2);
        Assert.Equal("EV1", ended);
        Assert.False(events.IsAnyEventActive);
        Assert.Equal("EV1", events.PreviousEvent.status.Id);
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: upgrade a department. While a ward is upgraded its beds leave the flow, so treatments
    // wait; when the upgrade ends it comes back at the next level with that level's beds.
    [Fact]
    public void WardBeingUpgradedLeavesTheFlowAndReturnsWithTheNextLevelsBeds()
    {
        AddLogicData();
        var wardData = _data.CashLimiterDataMap["WARD"];
        // The ward now has two levels: 1 bed at level 1 and 3 at level 2, with each upgrade taking
        // 20 s.
        wardData.Bedsamount = new[] { 1, 3 };
        wardData.Patientlapsesecs = new[] { 30f, 30f };
        wardData.Staffslots = new[] { 1, 1 };
        wardData.Upgradedelayssecs = new[] { 20f, 20f };
        // Upgrading uses the SDK object, analytics and popups here, but no wallet.
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        _data.gameObject.AddComponent<AnalyticsManager>();
        _data.gameObject.AddComponent<PopUpManager>();
        Hospital hospital = BuildHospital();
        DepartmentObjectLogic ward = AddRoom<CashLimiterRoom>(hospital, 2, DepartmentType.WARD, DepartmentLogicType.CashLimiter, 3);
        Singleton<HospitalSimulationManager>.Instance.startSimulation();
        Assert.Equal(1, hospital.Flow.TotalBedsAmount);
        Assert.Equal(1, hospital.Flow.BedsUnoccupied);

        // The profile, the controller and the department are each told of the upgrade in turn. The
        // department then reports Upgrading and its bed leaves the flow.
        _profiles.LocalProfileData.StartUpgradeInDepartment(0, ward.ProfileDepartmentData.RoomNumber);
        hospital.Controller.SetTargetRoomIndexUpgrading(2);
        ward.SetUpgradingState(false);
        Assert.Equal(DepartmentState.Upgrading, ward.State);
        Assert.Equal(0, hospital.Flow.TotalBedsAmount);
        Assert.Equal(0, hospital.Flow.BedsUnoccupied);
        // With no beds in the flow, adding a newly occupied bed is refused.
        Assert.False(hospital.Flow.AddNewOccupiedBedToFlow());

        // 22 s passes the 20 s delay. The level becomes 2, the start time is cleared to −1, and 3
        // beds join the flow.
        RunSeconds(22);
        Assert.Equal(2, ward.ProfileDepartmentData.Level);
        Assert.Equal(-1, ward.ProfileDepartmentData.UpgradeStartTime);
        Assert.Equal(3, hospital.Flow.TotalBedsAmount);
        Assert.True(hospital.Flow.AddNewOccupiedBedToFlow());
        // With one of the three beds taken, 2 stay free.
        Assert.Equal(2, hospital.Flow.BedsUnoccupied);
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: the event's end. An event that ended while the game was closed still pays the milestones
    // its score reached but that were not claimed; then its progress and event currency are reset.
    [Fact]
    public void EventEndedWhileClosedPaysItsPendingMilestonesThenResets()
    {
        SlotManager slot = AddEventData();
        _profiles.LocalProfileData.MissionStates["MI010"].missionState = MissionStates.Killed;
        // The saved progress is what an earlier session would leave: a score of 320 with tier 1
        // already earned, so only tier 2 at 250 is pending.
        var saved = new MissionEvent.MissionEventProfileData { EventScore = 320 };
        saved.EventEarnedRewards.Add("TIER_1");
        _profiles.LocalProfileData.ProfileMissionEventData["EV1"] = saved;
        slot.giveCurrency(40, CurrencyTypes.EventCurrency, PlayerDataUpdateReasons.EventReward, Constants.SLOT_EVENT_SCREEN);
        // The clock is set after the end date, so Initialize finds the event already over and
        // keeps it as PreviousEvent, with no current event.
        SetNow(new DateTime(2026, 3, 6, 12, 0, 0, DateTimeKind.Utc));
        int wallet = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);

        var events = _data.gameObject.AddComponent<MissionEvent.MissionEventManager>();
        events.Initialize();
        RunSeconds(2);
        Assert.Null(events.CurrentEvent);
        Assert.Equal("EV1", events.PreviousEvent.status.Id);

        Assert.Equal(1, events.PreviousEvent.ClaimAllPendingRewards());
        Assert.Equal(wallet + 500, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        // The pending tier 2 pays its 500 once, and a second claim pays nothing.
        Assert.Equal(0, events.PreviousEvent.ClaimAllPendingRewards());

        // The reset removes the event's saved entry and brings the 40 event currency given above
        // down to 0.
        events.ResetEventProgress("EV1");
        Assert.False(_profiles.LocalProfileData.ProfileMissionEventData.ContainsKey("EV1"));
        Assert.Equal(0, slot.getCurrencyAmount(CurrencyTypes.EventCurrency));
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: expand a floor. Building the new floor takes a construction slot; when its build time
    // runs out the floor is completed and the slot is free for the next construction.
    [Fact]
    public void ExpansionFloorFinishedByItsTimerFreesItsConstructionSlot()
    {
        new GameObject("SDK").AddComponent<SelriNex.Unity.Spil>();
        _data.gameObject.AddComponent<AnalyticsManager>();
        _data.gameObject.AddComponent<HighlightManager>();
        _data.gameObject.AddComponent<GodBoxManager>();
        AddAudio();
        // Wing 0 owns one extra floor that is not yet completed. The assertion below expects
        // construction to raise completedExtraFloors to 1.
        _profiles.LocalProfileData.HospitalExtraFloors = new Dictionary<int, ProfileExpansionFloorData> { { 0, new ProfileExpansionFloorData { ownedExtraFloors = 1 } } };
        Hospital hospital = BuildHospital();
        // Passing underConstruction stamps the start at the current time, and the 20 s
        // Buildingdelay sets when the build ends.
        DepartmentObjectLogic floor = AddRoom<ExpansionFloorRoom>(hospital, 0, DepartmentType.EXPANSION_FLOOR, DepartmentLogicType.ExpansionFloor, 9, true);
        // The floor container holds this department and the department points back to it, as a
        // placed expansion floor would.
        var floorContainer = new GameObject("Floor").AddComponent<HospitalFloor>();
        floorContainer.Departments.Add(floor.Container);
        floor.Container.HospitalFloorContainer = floorContainer;
        hospital.Controller.SetTargetRoomIndexOnConstruction(floor.Container.GridIndex);
        Assert.True(hospital.Controller.HasDepartmentInConstruction());
        Assert.True(hospital.Controller.IsConstructionAvailable());

        // 22 s of frames runs past the 20 s build delay.
        RunSeconds(22);
        Assert.Equal(1, _profiles.LocalProfileData.HospitalExtraFloors[0].completedExtraFloors);
        Assert.False(hospital.Controller.HasDepartmentInConstruction());
        Assert.True(hospital.Controller.IsConstructionAvailable());
        Assert.Empty(EngineLoop.Errors);
    }

    // Job: play an event mission. A mission taken from the event's list completes when its goal is
    // met, is claimed for its reward, and its event reputation raises the event score.
    [Fact]
    public void EventMissionTakenCompletesAndItsClaimRaisesTheEventScore()
    {
        SlotManager slot = AddEventData();
        _profiles.LocalProfileData.MissionStates["MI010"].missionState = MissionStates.Killed;
        // Defines one event mission: discharge 2 patients, counted locally and upward, paying 100
        // soft currency and 120 reputation, with no staff requirement.
        _data.EventMissionDataMap["EV1"] = new Dictionary<string, EventMissionDataEntriesData>
        {
            {
                "EM_1", new EventMissionDataEntriesData
                {
                    Eventid = "EV1", Departmentid = "ED_1", Orderid = 1, Entryid = "EM_1",
                    OBJECTIVEFAMILY = ObjectiveFamily.PatientsDischarged, OBJECTIVEAMOUNTTYPE = ObjectiveAmountType.Local,
                    OBJECTIVEAMOUNTDIRECTION = ObjectiveAmountDirection.Up, Objectiveamount = 2,
                    Missionrewardtype = new[] { "SoftCurrency", "EventReputation" }, Missionrewardamount = new[] { "100", "120" },
                    Staff = new string[0], Staffenergyrequired = new int[0],
                }
            },
        };
        // One hour and five seconds after 09:00 is past the 10:00 change time, and MI010 is
        // already done, so the event starts on the first frames.
        SetNow(_start.AddHours(1).AddSeconds(5));
        var events = _data.gameObject.AddComponent<MissionEvent.MissionEventManager>();
        events.Initialize();
        RunSeconds(2);
        // The mission manager is initialised after the event has started, and it loads EM_1 as
        // Dormant.
        var missions = _data.gameObject.AddComponent<MissionEvent.MissionEventMissionManager>();
        missions.Initialize();
        MissionEvent.MissionStatus mission = missions.MissionStatus["EM_1"];
        Assert.Equal(MissionStates.Dormant, mission.missionState);

        // Three discharges happen in all: one before the mission is taken and two after it. Only
        // the later two count, so completion comes with the third call.
        _profiles.LocalProfileData.AddDischargedPatient();
        Assert.True(missions.AddOneMissionToAvailable(mission));
        Assert.Equal(MissionStates.InList, mission.missionState);
        // The goal counts from the moment the mission is taken: 2 more discharged patients.
        _profiles.LocalProfileData.AddDischargedPatient();
        Assert.False(missions.checkMissionsCompletion());
        _profiles.LocalProfileData.AddDischargedPatient();
        Assert.True(missions.checkMissionsCompletion());
        Assert.Equal(MissionStates.CompletedWaitPrize, mission.missionState);

        int wallet = slot.getCurrencyAmount(CurrencyTypes.SoftCurrency);
        // Claiming the reward pays 100 soft currency and marks the mission Killed, both in the
        // manager and in the event's saved mission states.
        missions.giveListMissionReward(missions.InListMissions[0]);
        Assert.Equal(MissionStates.Killed, mission.missionState);
        Assert.Empty(missions.InListMissions);
        Assert.Equal(wallet + 100, slot.getCurrencyAmount(CurrencyTypes.SoftCurrency));
        Assert.Equal(MissionStates.Killed, _profiles.LocalProfileData.ProfileMissionEventData["EV1"].EventMissionStates["EM_1"].missionState);

        // The reputation of 120 becomes the event score. That passes tier 1 at 100, so a reward is
        // left pending.
        Assert.Equal(120, events.AddEventScore(mission));
        Assert.True(events.CurrentEvent.rewardsManager.HasPendingRewards);
        Assert.Empty(EngineLoop.Errors);
    }
}
