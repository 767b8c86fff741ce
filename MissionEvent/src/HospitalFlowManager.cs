using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The patient flow of the hospital: patient generators (waiting areas) make patients, cash
/// generators (treatment rooms) take one per cycle and, at the end of the cycle, need a free bed in
/// a ward (cash limiter) to bank their cash; wards free a bed per cycle.
/// The counters are read from the rooms that take part in the flow: rooms under construction or
/// being upgraded are out of it. Any change in patients or beds is passed on at the next simulation
/// step, when every waiting room is told (OnChangedWardVars), in priority order (valueForPriority,
/// lowest first), so a room blocked for want of patients or beds starts again.
/// </summary>
public class HospitalFlowManager : MonoBehaviour
{
    private HospitalMainViewController _controller;
    private readonly Dictionary<DepartmentLogicType, List<RoomBehaviourBase>> _rooms = new Dictionary<DepartmentLogicType, List<RoomBehaviourBase>>();
    private readonly Dictionary<RoomBehaviourBase, DepartmentObjectLogic> _roomDepartments = new Dictionary<RoomBehaviourBase, DepartmentObjectLogic>();
    private bool _flowChanged;

    public int CurrentPatientsAmount
    {
        get { return RoomsInFlow(DepartmentLogicType.PatientGenerator).Sum(room => room.GetCurrentResourceGenerated()); }
    }

    public int TotalPatientsAmount
    {
        get { return RoomsInFlow(DepartmentLogicType.PatientGenerator).Sum(room => room.GetTotalResourceCapacity()); }
    }

    public int OccupiedBedsAmount
    {
        get { return RoomsInFlow(DepartmentLogicType.CashLimiter).Sum(room => ((CashLimiterRoom)room).GetPatientsInTreatment()); }
    }

    public int TotalBedsAmount
    {
        get { return RoomsInFlow(DepartmentLogicType.CashLimiter).Sum(room => ((CashLimiterRoom)room).GetCapacity()); }
    }

    public int BedsUnoccupied
    {
        get { return TotalBedsAmount - OccupiedBedsAmount; }
    }

    public void Init(HospitalMainViewController controller)
    {
        _controller = controller;
        _rooms.Clear();
        _roomDepartments.Clear();
        _flowChanged = false;
        Singleton<HospitalSimulationManager>.Instance.FlowManager = this;
    }

    public void RegisterRoom(RoomBehaviourBase room, DepartmentLogicType logicType)
    {
        List<RoomBehaviourBase> rooms;
        if (!_rooms.TryGetValue(logicType, out rooms))
        {
            rooms = new List<RoomBehaviourBase>();
            _rooms.Add(logicType, rooms);
        }
        if (!rooms.Contains(room))
            rooms.Add(room);
        _roomDepartments.Remove(room);
        _flowChanged = true;
    }

    /// <summary>
    /// A treatment room asks for a patient to start its cycle: the waiting area first in priority
    /// that has one gives it.
    /// </summary>
    public bool StartTreatmentCycle()
    {
        foreach (RoomBehaviourBase room in SortedRoomsInFlow(DepartmentLogicType.PatientGenerator))
        {
            if (((PatientGeneratorRoom)room).GetPatientForTreatment())
            {
                _flowChanged = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A treatment room ends its cycle: its patient needs a bed in the ward first in priority that
    /// has a free one.
    /// </summary>
    public bool AddNewOccupiedBedToFlow()
    {
        foreach (RoomBehaviourBase room in SortedRoomsInFlow(DepartmentLogicType.CashLimiter))
        {
            if (((CashLimiterRoom)room).tryAddPacient())
                return true;
        }
        return false;
    }

    public void AddNewPatientToFlow()
    {
        _flowChanged = true;
    }

    public void RemoveOccupiedBedFromFlow()
    {
        _flowChanged = true;
    }

    public void CancelTreatmentInProgress()
    {
        _flowChanged = true;
    }

    public void AddPatientsToWard(int patients, int capacity)
    {
        GameLog.Log("[HospitalFlowManager] " + patients + "/" + capacity + " patients back in the flow");
        _flowChanged = true;
    }

    public void RemovePatientsFromWard(int patients, int capacity)
    {
        GameLog.Log("[HospitalFlowManager] " + patients + "/" + capacity + " patients out of the flow");
        _flowChanged = true;
    }

    public void AddBedsToWard(int patients, int beds)
    {
        GameLog.Log("[HospitalFlowManager] " + patients + "/" + beds + " beds back in the flow");
        _flowChanged = true;
    }

    public void RemoveBedsFromWard(int patients, int beds)
    {
        GameLog.Log("[HospitalFlowManager] " + patients + "/" + beds + " beds out of the flow");
        _flowChanged = true;
    }

    /// <summary>
    /// One simulation step, run before the rooms' own step: passes a change in the flow on to the
    /// waiting rooms, patient generators first, then treatment rooms.
    /// </summary>
    public void simulationUpdate()
    {
        if (!_flowChanged)
            return;
        _flowChanged = false;

        foreach (RoomBehaviourBase room in SortedRoomsInFlow(DepartmentLogicType.PatientGenerator))
            room.OnChangedWardVars();
        foreach (RoomBehaviourBase room in SortedRoomsInFlow(DepartmentLogicType.CashGenerator))
            room.OnChangedWardVars();
    }

    /// <summary>
    /// The rooms skip the HUD during a fast simulation; it is brought up to date once at its end.
    /// </summary>
    public void onFastSimulationEnd()
    {
        if (_controller != null && _controller.PlayerHudLogic != null)
        {
            _controller.PlayerHudLogic.UpdatePatients();
            _controller.PlayerHudLogic.UpdateBeds(false);
        }
    }

    private List<RoomBehaviourBase> SortedRoomsInFlow(DepartmentLogicType logicType)
    {
        List<RoomBehaviourBase> rooms = RoomsInFlow(logicType);
        Dictionary<RoomBehaviourBase, int> priorities = new Dictionary<RoomBehaviourBase, int>();
        foreach (RoomBehaviourBase room in rooms)
            priorities[room] = room.valueForPriority();
        // A stable sort keeps the grid order between rooms of equal priority.
        List<RoomBehaviourBase> sorted = new List<RoomBehaviourBase>(rooms.Count);
        foreach (RoomBehaviourBase room in rooms)
        {
            int index = sorted.Count;
            while (index > 0 && priorities[sorted[index - 1]] > priorities[room])
                index--;
            sorted.Insert(index, room);
        }
        return sorted;
    }

    private List<RoomBehaviourBase> RoomsInFlow(DepartmentLogicType logicType)
    {
        List<RoomBehaviourBase> result = new List<RoomBehaviourBase>();
        List<RoomBehaviourBase> rooms;
        if (!_rooms.TryGetValue(logicType, out rooms))
            return result;

        // Rooms replaced on the grid are destroyed and leave the flow.
        rooms.RemoveAll(room => room == null);
        foreach (RoomBehaviourBase room in rooms)
        {
            DepartmentObjectLogic department = GetDepartment(room);
            if (department != null && (department.State == DepartmentState.OnConstruction || department.State == DepartmentState.Upgrading))
                continue;
            result.Add(room);
        }
        return result;
    }

    private DepartmentObjectLogic GetDepartment(RoomBehaviourBase room)
    {
        DepartmentObjectLogic department;
        if (_roomDepartments.TryGetValue(room, out department) && department != null)
            return department;

        department = null;
        if (_controller != null && _controller.GridLogic != null && _controller.GridLogic.DepartmentContainerList != null)
        {
            foreach (DepartmentContainerLogic container in _controller.GridLogic.DepartmentContainerList)
            {
                if (container != null && container.CurrentDepartment != null && container.CurrentDepartment.RoomBehaviour == room)
                {
                    department = container.CurrentDepartment;
                    break;
                }
            }
        }
        if (department != null)
            _roomDepartments[room] = department;
        return department;
    }
}
