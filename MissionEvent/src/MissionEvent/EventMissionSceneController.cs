/*
 * Opens the single event-mission scene. InitSequence waits for the event mission manager, picks
 * the mission from the scene model, makes sure that mission is in the in-list set and visible,
 * then hands it with its call-to-action type to the entry button logic before the base scene init
 * runs. OnFocus and OnPostLoading turn input off before their base calls, and OnFocus refreshes
 * the button's lock and requirement state. The entry button keeps a reference back to this
 * controller and calls its back transition after rewards are collected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MissionEvent
{
	public class EventMissionSceneController : SceneController
	{
		[SerializeField]
		private EventMissionEntryButtonLogic _missionEntryButtonLogic;

		[SerializeField]
		private MissionDescriptionLogic _missionDescriptionLogic;

		[Header("Debug Content")]
		[SerializeField]
		private GameObject _debugPanelContainer;

		[SerializeField]
		private Text _debugMissionIdLabel;

		private EventMissionSceneModel _mySceneModel;

		private MissionStatus _missionStatus;

		/// <summary>
		/// Runs at the start of every InitSequence, so the debug panel always starts hidden.
		/// </summary>
		private void HandleDebugLog()
		{
			_debugPanelContainer.SetActive(false);
		}

		/// <summary>
		/// A missing model falls back to the first event, its first department, and the first
		/// mission of that department.
		/// </summary>
		public override IEnumerator InitSequence(SceneModel sceneModel)
		{
			_sceneModel = sceneModel;
			_mySceneModel = (_sceneModel as EventMissionSceneModel);
			HandleDebugLog();
			// Mission lookups below need the manager loaded, so this waits one frame at a time.
			while (!Singleton<MissionEventMissionManager>.Instance.Initialized)
			{
				yield return null;
			}
			if (_mySceneModel == null)
			{
				KeyValuePair<string, EventScheduleDataEntriesData> eventScheduleData = Singleton<DataManager>.Instance.EventScheduleDataMap.FirstOrDefault();
				KeyValuePair<string, List<EventDepartmentDataEntriesData>> firstDepartmentData = Singleton<DataManager>.Instance.EventDepartmentsDataMap[eventScheduleData.Key].FirstOrDefault();
				// The mission is the first entry in the event's mission map whose Departmentid
				// equals the first department key.
				KeyValuePair<string, EventMissionDataEntriesData> firstMissionData = Singleton<DataManager>.Instance.EventMissionDataMap[eventScheduleData.Key].FirstOrDefault((KeyValuePair<string, EventMissionDataEntriesData> w) => w.Value.Departmentid == firstDepartmentData.Key);
				// The department id passed on is the Id of the first entry in that department's
				// list, not the map key used to find the mission.
				_mySceneModel = new EventMissionSceneModel(eventScheduleData.Key, firstDepartmentData.Value.FirstOrDefault().Id, firstMissionData.Key);
			}
			// Completion is checked before the status is read, so the button starts in the current
			// state.
			Singleton<MissionEventMissionManager>.Instance.checkMissionsCompletion();
			MissionStatus missionStatus = GetMissionStatus(_mySceneModel.departmentId, _mySceneModel.missionId);
			// Missions missing from the in-list set are added. Listed but hidden ones become
			// InList, and the change is saved to the local profile under the current event id.
			if (!Singleton<MissionEventMissionManager>.Instance.InListMissions.Exists((ProfileActiveMissionData w) => w.id == missionStatus.id))
			{
				Singleton<MissionEventMissionManager>.Instance.AddOneMissionToAvailable(missionStatus);
			}
			else if (missionStatus.missionState == MissionStates.ActiveHidden)
			{
				missionStatus.missionState = MissionStates.InList;
				Singleton<ProfileManager>.Instance.LocalProfileData.changeMissionState(Singleton<MissionEventManager>.Instance.CurrentEvent.status.Id, missionStatus.id, missionStatus);
			}
			// The type is chosen from the objective family and id. Init uses it for the title
			// icon, and the click handler uses it for the start action.
			CallToActionType type = MissionManager.getCallToActionType(missionStatus.missionData.OBJECTIVEFAMILY, missionStatus.missionData.Objectiveid);
			_missionEntryButtonLogic.Init(missionStatus, type, _missionDescriptionLogic, this);
			yield return StartCoroutine(base.InitSequence(sceneModel));
		}

		public override void OnFocus()
		{
			Singleton<InputManager>.Instance.DeactivateInput(true);
			Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, state: true);
			// Runs on every focus, so staff or energy changes made in other scenes show when this
			// scene comes back.
			_missionEntryButtonLogic.checkForLockedState();
			_missionEntryButtonLogic.UpdateMissionRequirementStatus();
			base.OnFocus();
		}

		public override IEnumerator OnPostLoading()
		{
			Singleton<InputManager>.Instance.DeactivateInput(true);
			yield return StartCoroutine(base.OnPostLoading());
		}

		/// <summary>
		/// Gives the default value when the department or mission id is not found.
		/// </summary>
		private MissionStatus GetMissionStatus(string departmentId, string missionId)
		{
			IndexedList<MissionStatus> missions = Singleton<MissionEventMissionManager>.Instance.MissionsByDepartment.TryGetValueWithDefaultReturn(departmentId);
			return missions.TryGetValueWithDefaultReturn(missionId);
		}
	}
}
