/*
 * Produces patients one per work cycle up to a capacity set by room level, and gives them out for
 * treatment. Init and OnFinishConstructionOrUpgradeEvent read the cycle length and capacity for
 * the current level from the generator data. OnFinishedState adds one patient, saves the count and
 * updates population, flow and HUD. It then either starts another cycle or saves the Locked state.
 * GetPatientForTreatment takes patients away, which frees capacity again. During fast simulation
 * the visual redraw waits on a flag until onFastSimulationEnd.
 */
using System;


public class PatientGeneratorRoom : RoomBehaviourBase
{
	/// <summary>
	/// Generator data entry for this room; its per-level arrays are indexed by level minus one.
	/// </summary>
	private PatientGeneratorEntriesData _behaviourLogic;
	private int _patientCapacity;
	/// <summary>
	/// Count of generated patients waiting for treatment, saved as the profile's internal value;
	/// GetPatientForTreatment never takes it below zero.
	/// </summary>
	private int _patientsReadyForTreatment;
	/// <summary>
	/// Set on every count change so onFastSimulationEnd knows the shown patients must be redrawn.
	/// </summary>
	private bool _afterSimulationChangedPatients;

    public override void Init(DepartmentObjectLogic roomLogic, DepartmentDataEntriesData roomData, float efficiency, int currentLevel, DepartmentUiConfig uiConfig)
    {
        base.Init(roomLogic, roomData, efficiency, currentLevel, uiConfig);
		
		// On a wrong logic type Init returns early, so _behaviourLogic stays unset and capacity
		// stays zero.
		if ( _roomData.DEPARTMENTLOGICTYPE != DepartmentLogicType.PatientGenerator )
		{
			GameLog.LogError("Trying to set a wrong logic for PatientGenerator!! Room type: " + _roomData.DEPARTMENTTYPE);
			return;
		}

		if ( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic) )
		{
            // Levels start at 1: level 1 reads index 0, so currentLevel must be between 1 and the
            // array length.
            BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
            _patientCapacity = _behaviourLogic.Patientcapacity[currentLevel-1];
			GameLog.Log("Initializing room "+_behaviourLogic.Entryid+", "+BaseRoomLapseInSecs+" , Patient capacity: "+ _patientCapacity);
        }
        else
		{
            GameLog.LogError("LogicId "+_roomData.Logicentryid+" doesn't exist in PatientGenerator data!!");
			return;
		}
		
		// Runs only after BaseRoomLapseInSecs is set, so the cycle uses this level's lapse.
		calculateCycle(currentLevel);

        if (_roomProfileData != null)
		{
            // Restores the waiting count saved in the profile.
            _patientsReadyForTreatment = _roomProfileData.InternalNumber;
			GameLog.Log("Initializing room "+_behaviourLogic.Entryid+", Patients ready for treatment: "+_patientsReadyForTreatment);
		}

		// A room saved as Working resumes its cycle on load.
		if ( _roomProfileData != null && _roomProfileData.SpecialState == (int)ProfileManager.GenerationState.Working )
		{
			OnWorkingState();
		}

		_roomLogic.PopulationLogicHandler.ShowAllCurrentPatients(_patientsReadyForTreatment);
    }

	/// <summary>
	/// Returns true only when at capacity, after saving Locked and raising the Capacity warning;
	/// otherwise it starts work and returns false.
	/// </summary>
	public override bool OnCheckBlockCondition()
	{
		//we use this only for when trying to finish
		if ( _roomProfileData.SpecialState == (int) ProfileManager.GenerationState.Working )
		{
			//already working, we do nothing
			return false;
		}

		if ( CanGenerateANewPatient() )
		{
			tryAddPatient();
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) ProfileManager.GenerationState.Working, _onFastSimulation);
			_saveDataChanged = true;
			return false;
		}
		else
		{
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int)ProfileManager.GenerationState.Locked, _onFastSimulation);
			_saveDataChanged = true;
			OnBlockedState(RoomDiagnosticWarning.Capacity);
			return true;
		}
	}

	public override void OnFinishedState(bool rushed = false)
	{
		base.OnFinishedState(rushed);
		
		// The count goes up after the cycle ends, with no capacity check. Capacity is checked only
		// before the next cycle starts.
		onEndCycle();
		
		//we need to see if we can generate a new patient
		_patientsReadyForTreatment++;
		Singleton<ProfileManager>.Instance.LocalProfileData.SaveInternalValue(_roomProfileData, _patientsReadyForTreatment, _onFastSimulation);
		_saveDataChanged = true;
		
		_roomLogic.PopulationLogicHandler.OnPatientAdded(_patientsReadyForTreatment);
		_afterSimulationChangedPatients = true;
		_roomLogic.Container.GridLogic.SceneController.FlowManager.AddNewPatientToFlow();
		if (!_onFastSimulation) _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdatePatients();

		// Example: capacity 3 and count 2 before this call gives count 3, so this fails and the
		// room saves Locked with a Capacity warning.
		if ( CanGenerateANewPatient() )
		{
			if ( HasEnoughStaffEnergyForWorkingState() )
			{
				tryAddPatient();
				Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) ProfileManager.GenerationState.Working,  _onFastSimulation);
				// Saves the start time as UTC file time; InitializeCycle reads it back from the
				// profile, so the running cycle and the saved one share one timestamp.
				Singleton<ProfileManager>.Instance.LocalProfileData.SetStartWorkingCycleTime(_roomProfileData, _currentTime.ToFileTimeUtc(), _onFastSimulation);
				_saveDataChanged = true;
				InitializeCycle(DateTime.FromFileTimeUtc(_roomProfileData.WorkingStartTime));
			}
			else
			{
				// When staff energy is short the room is blocked, but no Locked state is saved,
				// unlike the capacity case.
				OnBlockedState(RoomDiagnosticWarning.StaffEnergy);
			}
		}
		else
		{
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveSpecialState(_roomProfileData, (int) ProfileManager.GenerationState.Locked, _onFastSimulation);
			_saveDataChanged = true;
			OnBlockedState(RoomDiagnosticWarning.Capacity);
		}
	}
	public override void OnAttentionClick()
	{ 
		base.OnAttentionClick();
        var currentLastWarning =_roomLogic.GetLastDiagnosticWarning();

		// The diagnostic popup opens only when there is no warning or a Function warning.
		if (currentLastWarning == RoomDiagnosticWarning.None || currentLastWarning == RoomDiagnosticWarning.Function)
		{
			var popUpParam = new DepartmentDiagnosticPopUpModel();
			popUpParam.popUpIndex = PopUpSceneIndex.DiagnosticWindow;
			popUpParam.CurrentDepartmentData = _roomProfileData;
			popUpParam.CurrentDepartmentConfigData = _roomData;
			popUpParam.CurrentDepartmentObjectLogic = _roomLogic;
			popUpParam.sceneController = _roomLogic.Container.GridLogic.SceneController;

			Singleton<PopUpManager>.Instance.ShowPopUp(popUpParam);
		}
	}
	
	public override void OnStartUpgradeEvent()
	{
		// Takes this room's patients out of the ward flow using the old count and capacity. The
		// matching AddPatientsToWard after the upgrade puts them back with the new capacity.
		_roomLogic.Container.GridLogic.SceneController.FlowManager.RemovePatientsFromWard(_patientsReadyForTreatment, _patientCapacity);
		if (!_onFastSimulation) _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdatePatients();

		base.OnStartUpgradeEvent();
	}

	public override void OnFinishConstructionOrUpgradeEvent(int currentLevel)
	{
		base.OnFinishConstructionOrUpgradeEvent(currentLevel);
		
		// Reloads lapse and capacity for the new level, as in Init.
		if ( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue(_roomData.Logicentryid, out _behaviourLogic) )
		{
			BaseRoomLapseInSecs = _behaviourLogic.Patientlapsesecs[currentLevel - 1];
			_patientCapacity = _behaviourLogic.Patientcapacity[currentLevel-1];
		}
		else
		{
			GameLog.LogError("LogicId "+_roomData.Logicentryid+" doesn't exist in PatientGenerator data!!");
			return;
		}
		
		calculateCycle(currentLevel);
		
		_roomLogic.Container.GridLogic.SceneController.FlowManager.AddPatientsToWard(_patientsReadyForTreatment, _patientCapacity);
		if (!_onFastSimulation) _roomLogic.Container.GridLogic.SceneController.PlayerHudLogic.UpdatePatients();

		// A higher level may have more capacity, so generation can resume right away.
		tryAddPatient();
	}
	
	
	public void tryAddPatient()
	{
		if ( CanGenerateANewPatient() )
		{
			OnWorkingState();
		}
	}
	
	public override void OnChangedWardVars()
	{
		// Restarts the cycle only when not upgrading and both cycle length and efficiency are
		// positive.
		if ( !_upgrading &&
		     CycleLeftTimeSecs > 0 && 
		     _roomCurrentEfficiency > 0 )
		{
			_roomLogic.StartWorkingCycle(_onFastSimulation);
		}
	}

	public override int valueForPriority()
	{
		float value = 0;

		// An efficiency of -1 gets the fixed value 10000000.
		if ( _roomCurrentEfficiency == -1 )
		{
			//gives it no priority, will only work with leftover staff
			return 10000000;
		}

		// Example: capacity 5 and 2 waiting leave room for 3; with a 60 s cycle an idle room
		// scores 3*60 = 180. A working room with 20 s left scores 20 + 2*60 = 140. A full room
		// scores 0.
		int generateCapacity = _patientCapacity - _patientsReadyForTreatment;
		if ( generateCapacity <= 0 )
		{
			return 0;
		}
		
		//if it is working: cycle left time + (remaining cycles*cycle lapse)
		//so the more cycles left the higher value it has
		//otherwise it is remaining cycles * cycle lapse, cycle lapse can be affected by patient over capacity
		if ( _roomIsWorking )
		{
			value += (float) _cycleLeftTime.TotalSeconds;
			value += (generateCapacity - 1) * CycleLeftTimeSecs;
		}
		else
		{
			value += generateCapacity * CycleLeftTimeSecs;
		}

		return (int)value;
	}

	private bool CanGenerateANewPatient()
	{
		// Strict less-than, so generation stops once the count reaches capacity.
		return _patientsReadyForTreatment < _patientCapacity;
	}

	/// <summary>
	/// Returns false while upgrading or when nobody is waiting; otherwise takes one patient, saves
	/// the new count and updates the population.
	/// </summary>
	public bool GetPatientForTreatment()
	{
		if ( _upgrading )
		{
			return false;
		}

		if ( _patientsReadyForTreatment > 0 )
		{
			_patientsReadyForTreatment--;
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveInternalValue(_roomProfileData, _patientsReadyForTreatment, _onFastSimulation);
			_saveDataChanged = true;
			
			_roomLogic.PopulationLogicHandler.OnPatientRemoved(_patientsReadyForTreatment);
			_afterSimulationChangedPatients = true;
			return true;
		}
		return false;
	}

	protected override void onFastSimulationEnd()
	{
        base.onFastSimulationEnd();

		// Redraws once: hides every patient, then shows the current count.
		if (_afterSimulationChangedPatients)
		{
			_afterSimulationChangedPatients = false;
			_roomLogic.PopulationLogicHandler.ToggleAllPatients(false);
			_roomLogic.PopulationLogicHandler.ShowAllCurrentPatients(_patientsReadyForTreatment);
		}
	}
	
	/// <summary>
	/// Capacity and waiting count are reported as this room's resource totals.
	/// </summary>
	public override int GetTotalResourceCapacity()
	{
		return _patientCapacity;
	}

	public override int GetCurrentResourceGenerated()
	{
		return _patientsReadyForTreatment;
	}

	protected override void OnGameBoostStartHandler(GameBoostStatus gameBoostStatus)
	{
		base.OnGameBoostStartHandler(gameBoostStatus);
		if (gameBoostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.PatientsGenerator)
		{
			// Each PatientsGenerator boost scales the multiplier by (1 - effect), and its end
			// handler divides by the same factor, so overlapping boosts stack and undo
			// independently. For example, an effect of 0.25 takes 1.0 to 0.75, and the end handler
			// brings it back to 1.0.
			_generationCycleInSecsMultiplier *= 1 - gameBoostStatus.localEffectMultiplier;
		}	
	}

	protected override void OnGameBoostEndHandler(GameBoostStatus gameBoostStatus)
	{
		base.OnGameBoostEndHandler(gameBoostStatus);
		if (gameBoostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.PatientsGenerator)
		{
			_generationCycleInSecsMultiplier /= 1 - gameBoostStatus.localEffectMultiplier;
		}
	}
}
