using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The HighlightManager is a class that manages the sequence of highlights that happen both on a daily base and while doing a mission.
/// Can be accessed at all times (singleton).
/// Throughout the game, there are missions that require something to be highlighted through the last mission the player completed.
/// This class retrieves the proper highlight given the proper conditions.
/// After executing RequestHighlightSequence(), it will iterate through the highlightSequence, then call a Refresh(), and finally it'll
/// request the next highlight on user interaction, returning either an empty or a proper highlight ID.
/// Please note that the RequestHighlightInteraction and the RequestHighlightRefresh don't require a missionID. HighlightManager
/// saves the latestMissionID used.
/// </summary>
public class HighlightManager : Singleton<HighlightManager>
{
	/// <summary>
	/// Receivers get a null sequence, index 0 and false when a sequence ends or its mission is
	/// already completed.
	/// </summary>
	public delegate void onHighlightRefresh(string[] highlightSequence, int currentHighlightIndex, bool preconditionsMet);

	public string NextHighlightID
	{
		get
		{
			// Returns an empty string when no sequence is active, so callers never index a null or
			// empty array.
			if(_latestHighlightSequenceData == null || _latestHighlightSequenceData.Length < 1)
			{
				return String.Empty;
			}

			// The index can equal the array length only after a finished sequence, and that case
			// clears the array first.
			return _latestHighlightSequenceData[_currentHighlightIndex];
		}
	}

	private static onHighlightRefresh _onHighlightStatusRefresh;

	public static event onHighlightRefresh onHighlightStatusRefresh
	{
		add
		{
			_onHighlightStatusRefresh += value;
		}
		remove
		{
			_onHighlightStatusRefresh -= value;
		}
	}

	[SerializeField]
	private string _latestMissionID;

	[SerializeField]
	private String[] _latestHighlightSequenceData;

	private MissionsHighlightDataData _latestHighlightSequence;

	[SerializeField]
	private int _currentHighlightIndex;

	public void Init()
	{
		// Resumes the saved mission at its saved step, so a restart continues mid-tutorial.
		if(!String.IsNullOrEmpty(ProfileManager.Instance.LocalProfileData.LatestHighlightMissionSelected))
		{
			RequestHighlightSequence(ProfileManager.Instance.LocalProfileData.LatestHighlightMissionSelected, ProfileManager.Instance.LocalProfileData.LatestHighlightIndex);
		}
	}

	public void RequestHighlightInteraction(string highlightID)
	{
		if(IsCurrentHighlightStep(highlightID))
		{
			// The index only advances when the interacted id matches the current step; other
			// interactions are ignored.
			_currentHighlightIndex++;

			CheckHiglightSequenceStatus();

			RequestHighlightRefresh();
		}
	}

	private void CheckHiglightSequenceStatus()
	{
		// Ends the sequence once the index runs past the last step or the mission counts as
		// completed, resetting both the state and the saved profile values.
		if(_currentHighlightIndex >= _latestHighlightSequenceData.Length || Singleton<MissionManager>.Instance.MissionHasBeenCompleted(_latestMissionID))
		{
			_latestHighlightSequenceData = null;
			_latestHighlightSequence = null;
			_latestMissionID = string.Empty;
			_currentHighlightIndex = 0;

			ProfileManager.Instance.LocalProfileData.SaveLatestHighlightMissionSelected(String.Empty);
			ProfileManager.Instance.LocalProfileData.SaveLatestHighlightIndex(_currentHighlightIndex);

			// Invoked only while at least one subscriber is registered.
			if(_onHighlightStatusRefresh != null)
			{
				_onHighlightStatusRefresh(_latestHighlightSequenceData, _currentHighlightIndex, false);
			}
		}
		else
		{
			ProfileManager.Instance.LocalProfileData.SaveLatestHighlightIndex(_currentHighlightIndex);
		}
	}

	/// <summary>
	/// Use this to request a refresh and to proceed with the sequence when it's stuck due to a precondition.
	/// </summary>
	public void RequestHighlightRefresh()
	{
		// Does nothing while there are no subscribers or no active sequence.
		if(_onHighlightStatusRefresh != null && _latestHighlightSequence != null)
		{
			CheckSpecialHighlightCases();

			CheckHiglightSequenceStatus();

			// The status check above may have ended the sequence, so stop before reading its
			// arrays.
			if(_latestHighlightSequence == null)
			{
				return;
			}

			var fixableStep = false;
			var hasPreconditions = false;

			//First check if the current step has a precondition, if not goodtogo to false
			for(int i = _currentHighlightIndex; i < _latestHighlightSequence.Waittarget.Length; i++)
			{
				// A step waits on something when its wait target is anything but "NONE".
				if(_latestHighlightSequence.Waittarget[i] != "NONE")
				{
					hasPreconditions = true;
					break;
				}
			}

			//If the current step has a precondition find a previous step that fixes it. If so, put that step as the current.
			if(hasPreconditions)
			{
				// Scans backwards, so the latest waiting step whose room already exists becomes
				// current; e.g. with waits at steps 2 and 5 and only the room for step 2 built,
				// the index rolls to 2.
				for(int i = _latestHighlightSequenceData.Length - 1; i >= _currentHighlightIndex; i--)
				{
					if(_latestHighlightSequence.Waittarget[i] != "NONE")
					{
						//Parse next Waittarget set.
						var targetRoom = (DepartmentType)Enum.Parse(typeof(DepartmentType), _latestHighlightSequence.Waittarget[i]);

						//Check if that set fulfills the requirement.
						var roomAmount = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmountNotInConstruction(targetRoom);

						// Rooms still in construction do not count towards a step's requirement.
						if(roomAmount > 0)
						{
							//		Checks the whole sequence from the back to the front, so the moment it finds a match
							//		everything else gets checked without setting the highlightIndex.
							_currentHighlightIndex = i;
							fixableStep = true;
							break;
						}
						else
						{
							fixableStep = false;
							continue;
						}
					}
					else
					fixableStep = true;
				}
			}

			// Reports true when no later step waits, or when a scan found a step whose wait is
			// satisfied or has none.
			_onHighlightStatusRefresh(_latestHighlightSequenceData, _currentHighlightIndex, fixableStep || !hasPreconditions);
		}
	}

	private void CheckSpecialHighlightCases()
	{
		for(int i = _currentHighlightIndex; i < _latestHighlightSequence.Waittarget.Length; i++)
		{
			// The special case list is indexed in step with the wait target list, so both must be
			// at least as long.
			SpecialHighlightCase specialCase = Constants.ParseEnum<SpecialHighlightCase>(_latestHighlightSequence.Specialhighlightcase[i]);

			if(specialCase == SpecialHighlightCase.NONE)
			{
				continue;
			}

			if(specialCase == SpecialHighlightCase.StaffOut)
			{
				// Staff placement can only be checked while a hospital scene is loaded.
				if(MissionManager.Instance.HospitalController == null)
				{
					continue;
				}

				string staffType = _latestHighlightSequence.Specialtarget[i];
				int staffId = -1;

				List<ProfileStaffData> allMyStaffData = ProfileManager.Instance.LocalProfileData.StaffOwned;

				for(int j = 0; j < allMyStaffData.Count; j++)
				{
					// Only the first owned staff member of the wanted type is checked.
					if(allMyStaffData[j].StaffTypeID == staffType)
					{
						staffId = allMyStaffData[j].StaffID;
						break;
					}
				}

				if(staffId >= 0)
				{
					List<ProfileDepartmentData> departmentDataList = ProfileManager.Instance.LocalProfileData.DepartmentsOwned;

					// The staff member already works in a department, so the current step stays.
					if(departmentDataList.Select(t => t.StaffData).Any(staffData => staffData.Contains(staffId)))
					{
						return;
					}

					//Go to next highlight (2 because of the "QUICK COME RIGHT HERE" -> "DROP IT" sequence).
					_currentHighlightIndex = i + 2;
					return;
				}
			}
		}
	}

	/// <summary>
	/// The correct way to use this is always send to the player's progress when he begins a mission
	/// </summary>
	public void RequestHighlightSequence(string missionID, int initialIndex = 0)
	{
		if(Singleton<MissionManager>.Instance.MissionHasBeenCompleted(missionID))
		{
			return;
		}

		// Cleared first so a failed lookup leaves no stale sequence behind.
		_latestHighlightSequence = null;

		if(Singleton<DataManager>.Instance.HighlightDataMap.TryGetValue(missionID, out _latestHighlightSequence))
		{
			string[] sequenceData = GenerateHighlightSequence(_latestHighlightSequence);

			// Re-requesting the active mission from step 0 keeps the current progress instead of
			// restarting.
			if(_latestMissionID == missionID && initialIndex == 0)
			{
				return; //This mission is already set as the current highlight sequence
			}

			_latestHighlightSequenceData = sequenceData;
			_latestMissionID = missionID;

		}
		else
		{
			_latestHighlightSequenceData = null;
			_latestMissionID = string.Empty;
		}

		_currentHighlightIndex = initialIndex;

		// Saves the requested id even when no highlight data exists for it.
		ProfileManager.Instance.LocalProfileData.SaveLatestHighlightMissionSelected(missionID);
		ProfileManager.Instance.LocalProfileData.SaveLatestHighlightIndex(_currentHighlightIndex);

		RequestHighlightRefresh();
	}

	private String[] GenerateHighlightSequence(MissionsHighlightDataData data)
	{
		String[] highlightSeq = new String[data.Highlightsequence.Length];

		for(int i = 0; i < data.Highlightsequence.Length; i++)
		{
			highlightSeq[i] = data.Highlightsequence[i];

			if(data.Specialtarget[i] != "NONE")
			{
				// The special target is appended to the step id, so interaction ids must contain
				// the combined string to match.
				highlightSeq[i] += data.Specialtarget[i];
			}
		}

		return highlightSeq;
	}

	public bool IsCurrentHighlightStep(string id)
	{
		if( _latestHighlightSequenceData == null ||  _latestHighlightSequenceData.Length < 1)
		{
			return false;
		}

		// A partial match is enough, so the incoming id may carry extra text around the step id.
		return id.Contains( _latestHighlightSequenceData[_currentHighlightIndex]);

	}
}
