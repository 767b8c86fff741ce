/*
 * Keeps a list of owned staff whose energy is below full and who are neither in a department nor
 * on a mission, and refills them in fixed cycles. init reads the per-cycle amount and cycle length
 * from DataManager config, hooks HospitalSimulationManager events and seeds the list. The on...
 * handlers then add or drop staff as assignments and energy change. doUpdateStaffEnergy advances
 * every listed staff member and drops those that reach full. Time comes from TimeManager normally
 * and from the last simulation tick during fast simulation.
 */
using System;
using System.Collections.Generic;

public class StaffEnergyRegeneratorManager : UnityEngine.MonoBehaviour 
{
	private const string c_configIDEnergyRestoredAmount			= "EnergyToRestoreOnCycle";
	private const string c_configIDRestorationCycleTime			= "EnergyRestoreCycleSecs";

	/// <summary>
	/// Both stay 0 when their config entry is missing; the per-cycle amount is truncated to int
	/// from the config value.
	/// </summary>
	private int _energyRegeneratedPerCycle;
	private float _lapseInSecsForEnergyRegeneration;
	
	protected bool _onFastSimulation;
	protected DateTime _currentTime;
	protected bool _saveDataChanged;
	
	/// <summary>
	/// Holds only staff still regenerating; entries leave once full or assigned to a task.
	/// </summary>
	private List<ProfileStaffData> _staffInRegeneration = new List<ProfileStaffData>();
	
	public void init()
	{
		_onFastSimulation = false;
		Singleton<HospitalSimulationManager>.Instance.onSimulationUpdateEvent += simulationUpdate;
		Singleton<HospitalSimulationManager>.Instance.onFastSimulationEndEvent += onFastSimulationEnd;
		_currentTime = Singleton<HospitalSimulationManager>.Instance.CurrentSimulationTime;

		StaffEnergyEntriesData regenerationData = null;
		
		if(Singleton<DataManager>.Instance.StaffEnergyManagerConfigDataMap.TryGetValue(c_configIDEnergyRestoredAmount, out regenerationData))
		{
			_energyRegeneratedPerCycle = (int)regenerationData.Energyconfigurationamount;
		}
		
		if(Singleton<DataManager>.Instance.StaffEnergyManagerConfigDataMap.TryGetValue(c_configIDRestorationCycleTime, out regenerationData))
		{
			_lapseInSecsForEnergyRegeneration = regenerationData.Energyconfigurationamount;
		}

		// Each idle staff member is first brought up to date against TimeManager's time, and only
		// those still short of full energy are listed.
		foreach(ProfileStaffData staff in Singleton<ProfileManager>.Instance.LocalProfileData.StaffOwned)
		{
			if(!Singleton<ProfileManager>.Instance.StaffUsedByDepartments.ContainsKey(staff.StaffID) && !MissionManager.isStaffAssigned(staff.StaffID))
			{
				staff.checkForEnergyRegenerationUpdate(Singleton<TimeManager>.Instance.CurrentTime, _lapseInSecsForEnergyRegeneration,_energyRegeneratedPerCycle);
				
				if (staff.isAtFullEnergy())
				{
					continue;
				}
				
				_staffInRegeneration.Add(staff);
			}		
		}
	}
		
	/// <summary>
	/// Stores the tick's time and fast-simulation flag, which pick the clock used when regeneration
	/// starts or updates.
	/// </summary>
	protected void simulationUpdate(System.DateTime currentTime, bool isFastSimulation)
	{
		_currentTime = currentTime;
		_onFastSimulation = isFastSimulation;
		_saveDataChanged = false;
	}
	
	protected virtual void onFastSimulationEnd()
	{
	}
		
	public void onStaffAssignedToTask(ProfileStaffData staff)
	{
		if(_staffInRegeneration.Contains(staff))
		{
			_staffInRegeneration.Remove(staff);
		}
	}
	
	public void onStaffUnassignedFromTask(ProfileStaffData staff)
	{
		if(staff == null)
		{
			return;
		}

		// The Contains check keeps duplicates out and starts the profile's regeneration timer only
		// when the staff is newly listed.
		if(!_staffInRegeneration.Contains(staff) && !staff.isAtFullEnergy())
		{
			_staffInRegeneration.Add(staff);
			
			DateTime startTime = !_onFastSimulation ? Singleton<TimeManager>.Instance.CurrentTime : _currentTime;
			Singleton<ProfileManager>.Instance.LocalProfileData.startStaffEnergyRegeneration(staff, startTime,_onFastSimulation );	
		}
	}
	
	public void onStaffMaxEnergyIncreased(ProfileStaffData staff)
	{
		// we can consider here that the staff has been unassigned since we want to refill its current energy.
		onStaffUnassignedFromTask(staff);
	}
	
	public void onStaffEnergyIncreased(ProfileStaffData staff)
	{
		if(_staffInRegeneration.Contains(staff) && staff.isAtFullEnergy())
		{
			_staffInRegeneration.Remove(staff);
		}
	}
	
	public void onNewStaffAdded(ProfileStaffData staff)
	{
		// We can start consider that this staff is unassigned and we will start its energy regeneration.
		onStaffUnassignedFromTask(staff);
	}
	
	public void doUpdateStaffEnergy()
	{
		DateTime simulationTime = !_onFastSimulation ? Singleton<TimeManager>.Instance.CurrentTime : _currentTime;		
		
		// Iterates backwards because RemoveAt shifts later items down; going forward would skip
		// the element after each removal.
		int lastpos = _staffInRegeneration.Count - 1;
		
		// we will go backwards because we might end up removing staff from this lis
		for(int i = lastpos; i >= 0; --i)
		{
			_staffInRegeneration[i].checkForEnergyRegenerationUpdate(simulationTime, _lapseInSecsForEnergyRegeneration, _energyRegeneratedPerCycle);
			
			if (_staffInRegeneration[i].isAtFullEnergy())
			{
				_staffInRegeneration.RemoveAt(i);
			}			
		}
	}
}
