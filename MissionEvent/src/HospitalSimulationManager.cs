/*
 * Moves a simulated hospital clock forward to real time in fixed steps once startSimulation has
 * been called, calling the flow manager and any subscribers at each step. init must run first: it
 * loads the saved simulation time, resets it to now if it lies in the future, and caps the backlog
 * at simulationLimit seconds. A large backlog is run in a single frame as a fast simulation with
 * normal logs hidden. The simulation time is saved whenever it has moved more than savesTime
 * seconds past the last save.
 */
using UnityEngine;
using System;

public class HospitalSimulationManager : Singleton<HospitalSimulationManager>
{
	public float normalSimulationTime = 0.1f;	//sec
	public float longSimulationTime = 1;    //sec
	public float savesTime = 5; //sec
	/// <summary>
	/// Cap, in seconds, on the backlog that is replayed after init.
	/// </summary>
	public float simulationLimit = 18000; //sec
    public delegate void onSimulationUpdate(DateTime currentTime, bool isFastSimulation);
    public event onSimulationUpdate onSimulationUpdateEvent;

    public delegate void onFastSimulationEnd();
    public event onFastSimulationEnd onFastSimulationEndEvent;

	DateTime _currentSimulationTime;
	DateTime _lastSaveTime;
	TimeSpan _timeBetweenNormalSimulations;
	TimeSpan _timeForFastSimulations;
	TimeSpan _timeBetweenLongSimulations;
	TimeSpan _timeBetweenSaves;

	HospitalFlowManager _flowManager;

	int _fastSimulationIterations;
	bool _onSimulation = false;

	public DateTime CurrentSimulationTime{ get{ return _currentSimulationTime; } }

	/// <summary>
	/// Must be set before startSimulation, because Update calls it at every step with no null
	/// check.
	/// </summary>
	public HospitalFlowManager FlowManager{ set{ _flowManager = value; } }

	public void init()
	{
		//get from localdatamanager and set
		_currentSimulationTime = Singleton<ProfileManager>.Instance.LocalProfileData.getHospitalSimulationTime();

		DateTime currentTime = Singleton<TimeManager>.Instance.CurrentTime;
		TimeSpan simulationLimitTime = TimeSpan.FromSeconds (simulationLimit);
		if (currentTime < _currentSimulationTime) {
			GameLog.Log ("probably cheating, reset the simulation time");
			_currentSimulationTime = currentTime;
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveHospitalSimulationTime (_currentSimulationTime);
		} else if (currentTime - _currentSimulationTime > simulationLimitTime) {
			GameLog.Log ("to much time passed for the simulation, change the time passed to te limit of "+simulationLimit+" sec");
			_currentSimulationTime = currentTime - simulationLimitTime;
			Singleton<ProfileManager>.Instance.LocalProfileData.SaveHospitalSimulationTime (_currentSimulationTime);
		}
			
		_lastSaveTime = _currentSimulationTime;

		_timeBetweenNormalSimulations = TimeSpan.FromSeconds (normalSimulationTime);
		// A frame whose backlog is more than two normal steps counts as a fast simulation; with
		// the defaults, that means more than 0.2 seconds.
		_timeForFastSimulations = TimeSpan.FromSeconds (normalSimulationTime*2);
		_timeBetweenLongSimulations = TimeSpan.FromSeconds (longSimulationTime);
		_timeBetweenSaves = TimeSpan.FromSeconds (savesTime);

		_onSimulation = false;
	}

	void Update()
	{
		if(_onSimulation)
		{
			bool isFastSimulation = false;
			DateTime currentTime = Singleton<TimeManager>.Instance.CurrentTime;
			TimeSpan timeSpent = currentTime - _currentSimulationTime;
			if(_timeForFastSimulations < timeSpent )
			{
				isFastSimulation = true;
				GameLog.hideNormalLogs = true;
				_fastSimulationIterations = 0;
			}

			// Steps while the backlog is more than one normal step, using long steps while more
			// than one long step remains. With the defaults, a 2.35 second backlog runs two 1
			// second steps and then three 0.1 second steps, and the 0.05 seconds left over waits
			// for a later frame.
			while(timeSpent > _timeBetweenNormalSimulations)
			{
				TimeSpan timeIterator = _timeBetweenNormalSimulations;
				if(timeSpent > _timeBetweenLongSimulations)
					timeIterator = _timeBetweenLongSimulations;
				
				timeSpent -= timeIterator;
				_currentSimulationTime += timeIterator;

				_flowManager.simulationUpdate ();
				if( onSimulationUpdateEvent != null)
				{
					onSimulationUpdateEvent (_currentSimulationTime, isFastSimulation);
				}

				_fastSimulationIterations++;
			}
			if(isFastSimulation)
			{
				GameLog.hideNormalLogs = false;
				_flowManager.onFastSimulationEnd ();

				if( onFastSimulationEndEvent != null)
				{
					onFastSimulationEndEvent ();
				}
			} 

			//control save time
			if(_currentSimulationTime - _lastSaveTime > _timeBetweenSaves)
			{
				// Save timing follows simulated time, not real time, so a long catch-up can
				// trigger a save in the same frame.
				_lastSaveTime = _currentSimulationTime;
				Singleton<ProfileManager>.Instance.LocalProfileData.SaveHospitalSimulationTime (_currentSimulationTime);
			}
		}
	}

	public void startSimulation()
	{
		_onSimulation = true;
	}

}
