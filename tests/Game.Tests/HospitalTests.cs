using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[Collection("Engine")]
public class HospitalTests : IDisposable
{
    const string StaffType = "Doctor_Test";
    readonly DateTime _start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
    readonly DataManager _data;
    readonly TimeManager _time;
    readonly ProfileManager _profiles;
    DateTime _now;

    public HospitalTests()
    {
        EngineLoop.Reset();
        var managers = new GameObject("Managers");
        _data = managers.AddComponent<DataManager>();
        _time = managers.AddComponent<TimeManager>();
        _profiles = managers.AddComponent<ProfileManager>();
        SetNow(_start);
        _data.StaffConfigurationDataMap[StaffType] = new StaffDataEntriesData
        {
            Stafftypeid = StaffType,
            STAFFRANK = StaffRank.NONE,
            STAFFCATEGORY = StaffCategory.DOCTOR,
            Energybase = 10,
        };
        _profiles.LocalProfileData.StaffOwned = new List<ProfileStaffData>();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    void SetNow(DateTime now)
    {
        _now = now;
        _time.setTimeFromServer(now);
    }

    static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    static T Get<T>(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info != null)
                return (T)info.GetValue(target);
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    // ---- the hospital view as the scene would hold it: controller, flow manager, grid ----

    class Hospital
    {
        public HospitalMainViewController Controller;
        public HospitalFlowManager Flow;
        public DepartmentGridLogic Grid;
    }

    Hospital BuildHospital()
    {
        var managers = _data.gameObject;
        managers.AddComponent<HospitalSimulationManager>();
        managers.AddComponent<GameBoostsManager>().startBoostsData();
        var missions = managers.AddComponent<MissionManager>();
        // The diagnostic and alert missions are not done yet, so no warning bubbles are shown.
        missions.MissionStatus[string.Empty] = new MissionStatus { id = string.Empty, missionState = MissionStates.InList };
        _profiles.DepartmentsByWingMap.Clear();
        _profiles.DepartmentsByWingMap.Add(new Dictionary<int, ProfileDepartmentData>());
        Set(_profiles.LocalProfileData, "_departmentsOwned", new List<ProfileDepartmentData>());
        _profiles.LocalProfileData.SaveHospitalSimulationTime(_start);

        var view = new GameObject("HospitalView");
        var hospital = new Hospital
        {
            Controller = view.AddComponent<HospitalMainViewController>(),
            Flow = view.AddComponent<HospitalFlowManager>(),
            Grid = view.AddComponent<DepartmentGridLogic>(),
        };
        Set(hospital.Controller, "_flowManager", hospital.Flow);
        Set(hospital.Controller, "_gridLogic", hospital.Grid);
        Set(hospital.Controller, "_playerHudLogic", view.AddComponent<PlayerTopBarLogic>());
        Set(hospital.Grid, "_sceneController", hospital.Controller);
        hospital.Flow.Init(hospital.Controller);
        Singleton<HospitalSimulationManager>.Instance.init();
        return hospital;
    }

    DepartmentObjectLogic AddRoom<TRoom>(Hospital hospital, int gridIndex, DepartmentType type, DepartmentLogicType logicType, int staffId)
        where TRoom : RoomBehaviourBase
    {
        var go = new GameObject(type.ToString());
        var container = go.AddComponent<DepartmentContainerLogic>();
        var department = go.AddComponent<DepartmentObjectLogic>();
        var room = go.AddComponent<TRoom>();

        var ui = new GameObject("RoomUi").AddComponent<DepartmentUiConfig>();
        ui.roomUiActiveGroup = new GameObject("Active");
        ui.roomUiWarningGroup = new GameObject("Warning");
        ui.roomUiCycleGroup = new GameObject("Cycle");
        ui.roomUiActiveCollectedGroup = new GameObject("Collected");
        ui.cycleTimeText = new GameObject("CycleTime").AddComponent<Text>();
        ui.cycleTimeText.transform.SetParent(ui.roomUiCycleGroup.transform);
        ui.cycleTimeSlider = new GameObject("CycleSlider").AddComponent<Slider>();
        ui.efficiencyLogic = ui.gameObject.AddComponent<DepartmentEfficiencyLogic>();
        Set(ui.efficiencyLogic, "_staffEnergyNotification", new List<Image> { null });

        var data = new DepartmentDataEntriesData
        {
            DEPARTMENTTYPE = type,
            DEPARTMENTLOGICTYPE = logicType,
            Logicentryid = type.ToString(),
            Staffenergyconsumption = new[] { 0f },
        };
        int roomNumber = DepartmentGridLogic.GetRoomNumberFromGrid(gridIndex);
        var profile = new ProfileDepartmentData(0, roomNumber, type);
        profile.StaffData.Add(staffId);
        _profiles.LocalProfileData.StaffOwned.Add(new ProfileStaffData(staffId, StaffType, 0, 0, 0));
        _profiles.DepartmentsByWingMap[0][roomNumber] = profile;
        _profiles.LocalProfileData.DepartmentsOwned.Add(profile);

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
        Set(department, "_state", DepartmentState.EfficiencyIdle);

        room.Init(department, data, 100f, 1, ui);
        // Staff in the room: efficiency is worked out and the room starts working, as a room's Init does.
        department.UpdateStaffEfficiency();
        return department;
    }

    // Steps the hospital's time one second at a time, running the engine's frame loop in between.
    void RunSeconds(int seconds)
    {
        for (int i = 0; i < seconds; i++)
        {
            SetNow(_now.AddSeconds(1));
            EngineLoop.Step();
        }
    }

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
        DepartmentObjectLogic waiting = AddRoom<PatientGeneratorRoom>(hospital, 0, DepartmentType.RECEPTION, DepartmentLogicType.PatientGenerator, 1);
        DepartmentObjectLogic exam = AddRoom<CashGeneratorRoom>(hospital, 1, DepartmentType.EXAMINATION_ROOM, DepartmentLogicType.CashGenerator, 2);
        DepartmentObjectLogic ward = AddRoom<CashLimiterRoom>(hospital, 2, DepartmentType.WARD, DepartmentLogicType.CashLimiter, 3);
        Singleton<HospitalSimulationManager>.Instance.startSimulation();

        Assert.Equal(2, hospital.Flow.TotalPatientsAmount);
        Assert.Equal(1, hospital.Flow.TotalBedsAmount);
        Assert.Equal(0, hospital.Flow.CurrentPatientsAmount);

        for (int s = 0; s < 70; s++) { RunSeconds(1); System.IO.File.AppendAllText("/tmp/hosp-debug.txt", s + " now=" + _now.ToString("HH:mm:ss") + " sim=" + Singleton<HospitalSimulationManager>.Instance.CurrentSimulationTime.ToString("HH:mm:ss") + " pat=" + hospital.Flow.CurrentPatientsAmount + " beds=" + hospital.Flow.OccupiedBedsAmount + " exam=" + exam.ProfileDepartmentData.SpecialState + "/" + exam.ProfileDepartmentData.InternalNumber + "/" + exam.State + " wait=" + waiting.ProfileDepartmentData.SpecialState + "/" + waiting.State + " ward=" + ward.ProfileDepartmentData.SpecialState + "/" + ward.State + "\n"); }
        RunSeconds(12);
        // The first patient is made after 10 s and taken into treatment at once.
        Assert.Equal(0, hospital.Flow.CurrentPatientsAmount);
        Assert.Equal(0, exam.ProfileDepartmentData.InternalNumber);

        RunSeconds(25);
        // The treatment ended: the patient lies in the ward's only bed and one cycle of cash is banked.
        Assert.Equal(1, hospital.Flow.OccupiedBedsAmount);
        Assert.Equal(0, hospital.Flow.BedsUnoccupied);
        Assert.Equal(1, exam.ProfileDepartmentData.InternalNumber);
        Assert.Equal(100, exam.RoomBehaviour.GetCurrentResourceGenerated());

        RunSeconds(60);
        Assert.Equal(2, exam.ProfileDepartmentData.InternalNumber);
        Assert.True(_profiles.LocalProfileData.PatientsDischarged >= 1);
    }
}
