/*
 * Handles a floor-expansion room: a tap, when native input is active, opens the prerequisites
 * scene, and a confirmation starts construction. The coroutine gives that scene a model holding
 * this room, the room data and a validator set up with the owned room count.
 */
using System.Collections;
using UnityEngine;


public class ExpansionFloorRoom : RoomBehaviourBase
{
	[SerializeField] DepartmentPrerequisiteValidationLogic _prerequisitesValidator;

	public void ShowFloorPrerequisitesScene()
	{
		// Taps are ignored while native input is inactive, so no sound, scene or analytics event
		// fires.
		if (!Singleton<InputManager>.Instance.NativeInputIsActive) return;

		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		StartCoroutine(ShowFloorPrerequisitesSceneRoutine());
		Singleton<AnalyticsManager>.Instance.UiElement("STDP_009");
	}

	private IEnumerator ShowFloorPrerequisitesSceneRoutine()
	{
		var prerequisitesSceneModel = new HospitalFloorPrerequisitesSceneModel(this, Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController);

		prerequisitesSceneModel.CurrentDepartmentConfigData = _roomData;
		// The owned-room count is always read for wing 0.
		var currentWing = 0;

		var ownedAmount = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(_roomData.DEPARTMENTTYPE, currentWing);
		_prerequisitesValidator.InitPrerequisitesData(_roomData, ownedAmount);

		prerequisitesSceneModel.DepartmentInstanceToCheck = ownedAmount;
		prerequisitesSceneModel.PrerequisiteValidator = _prerequisitesValidator;

		yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.FloorExpansionPrerequisitesScene, prerequisitesSceneModel));
	}

	public void OnAcceptBuildingExpansionFloor()
	{
		var data = _roomLogic.ProfileDepartmentData;

		// The start time is stored as a UTC file time.
		data.ConstructionStartTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
		_roomLogic.Container.GridLogic.SceneController.SetTargetRoomIndexOnConstruction(_roomLogic.Container.GridIndex);
		_roomLogic.SetOnConstructionState();
		_roomLogic.Container.GridLogic.SetRoomAsConfirmedForBuilding(_roomLogic.Container.GridIndex);
		Singleton<AnalyticsManager>.Instance.UiElement("STDP_010");
	}
}
