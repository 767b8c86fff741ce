using UnityEngine;

/// <summary>
/// Department logic object to generate cash from patients waiting area.
/// </summary>
public class CashGeneratorRoom : CashGeneratorRoomBase
{

    #region CashGeneratorRoomBase implementation

    /// <summary>
    /// Checks patient amount availability to start new cycle.
    /// </summary>
    /// <returns><c>true</c>, if start new cycle conditions are OK, <c>false</c> otherwise.</returns>
    protected override bool canStartCGCycle()
    {
        // Whether a cycle starts is decided by the flow manager.
        return _roomLogic.Container.GridLogic.SceneController.FlowManager.StartTreatmentCycle();
    }

    /// <summary>
    /// Logic to run when new cycle starts.
    /// </summary>
    protected override void onStartCGCycle()
    {
        // HUD refresh is skipped during fast simulation.
        if (!_onFastSimulation)
		{
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdatePatients();
        }
    }

    /// <summary>
    /// Checks beds and doctors availablilty to adding occupied beds on flow.
    /// </summary>
    /// <returns><c>true</c>, if there are free beds and available doctors, <c>false</c> otherwise.</returns>
    protected override bool canEndCGCycle()
    {
        // Ending a cycle depends on the flow manager adding an occupied bed.
        return _roomLogic.Container.GridLogic.SceneController.FlowManager.AddNewOccupiedBedToFlow();
    }

    /// <summary>
    /// LOgic to run when cycle completed.
    /// </summary>
    protected override void onEndCGCycle()
    {
        if (!_onFastSimulation)
		{
            _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdateBeds(false);
        }
    }

    /// <summary>
    /// Logic to run when user press attention button.
    /// </summary>
    public override void OnAttentionClick()
    {
        base.OnAttentionClick();

        if (_roomLogic.GetLastDiagnosticWarning() == RoomDiagnosticWarning.NotEnoughPatients ||
            _roomLogic.GetLastDiagnosticWarning() == RoomDiagnosticWarning.Function)
        {
            //show diagnostic popup
            var taskViewModel = new DepartmentDiagnosticPopUpModel
            {
                popUpIndex = PopUpSceneIndex.DiagnosticWindow,
                CurrentDepartmentData = _roomProfileData,
                CurrentDepartmentConfigData = _roomData,
                CurrentDepartmentObjectLogic = _roomLogic,
                sceneController = _roomLogic.Container.GridLogic.SceneController
            };
            Singleton<PopUpManager>.Instance.ShowPopUp(taskViewModel);
        }
    }
    #endregion

    #region DepartmentLogic callbacks

    public override void OnStartUpgradeEvent()
    {
        // Logic to run before upgrading
        _roomLogic.Container.GridLogic.SceneController.FlowManager.CancelTreatmentInProgress();
        base.OnStartUpgradeEvent();
    }
    
    /// <summary>
    /// Event ward vars changed.
    /// </summary>
    public override void OnChangedWardVars()
    {
        // The working cycle restarts only when not waiting for cash collection, not upgrading and
        // time is left.
        if (_state != CashGeneratorRoomBase.CashGeneratorState.WaitForCash && !_upgrading && CycleLeftTimeSecs > 0)
        {
            _roomLogic.StartWorkingCycle(_onFastSimulation);
        }
    }
    #endregion

    /// <summary>
    /// Get value for be sorted.
    /// <seealso cref="SortCashGeneratorRooms"/>
    /// </summary>
    /// <returns>The value for be sorted</returns>
    public override int valueForPriority()
    {
        // Efficiency -1 marks a building room, which gets a large fixed value.
        if (_roomCurrentEfficiency == -1) return 10000000;//if room is building, need top priority

        // Cash per remaining second, scaled by -10000 so a higher rate gives a lower value; 200
        // cash with 100 s left gives 2 and -20000.
        if (CycleLeftTimeSecs <= 0) return int.MinValue;
        float rate = _cashGeneratedPerCycle / CycleLeftTimeSecs;

        return (int) (rate * -10000);
    }
    
}
