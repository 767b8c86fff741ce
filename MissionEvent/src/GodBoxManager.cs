/*
 * Decides whether a god box pop-up may be shown for a GodBoxID and, if so, shows it by loading the
 * god box scene additively. RequestGodBoxDisplay looks the ID up in DataManager and runs
 * CanExecuteGodBox, which checks the profile's seen list, mission states and per-ID scene checks.
 * It then hands the data to DisplayGodBox. Display marks the box seen in the profile, records it
 * as current, and packs the data with open and close callbacks into a GodBoxSceneModel. The close
 * callback runs any per-ID follow-up from GetOnCloseAction and then resets CurrentGodBoxID, which
 * isGodBoxOpen reads.
 */
using UnityEngine;


using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GodBoxManager : Singleton<GodBoxManager> 
{

	/// <summary>
	/// Last box passed to DisplayGodBox; read only by RequestGodBoxRefresh and not cleared when the
	/// box closes, so it keeps the last shown box.
	/// </summary>
	private GodBoxDataData _currentGodBoxData = null;
	/// <summary>
	/// Set when a box is displayed and set back to None by the close callback built in
	/// DisplayGodBox; isGodBoxOpen compares against None.
	/// </summary>
	public GodBoxID CurrentGodBoxID = GodBoxID.None;
	#region Public Methods

	#region Public Boolean Methods
	/// <summary>
	/// Returns true when the box is unseen, not already satisfied, and at least one listed
	/// requirement passes. The godBoxData argument is overwritten by the map lookup's out value, so
	/// what the caller passes is not used. A non-empty entryMission must appear among the
	/// requirement IDs or the box is refused.
	/// </summary>
	public bool CanExecuteGodBox( GodBoxID missionGodboxID, string entryMission = "", GodBoxDataData godBoxData = null )
	{
		if(Singleton<DataManager>.Instance.GodboxDataMap.TryGetValue( missionGodboxID, out godBoxData )){
				//We check first if it was visualized, that means that it can never be triggered again
				if(Singleton<ProfileManager>.Instance.LocalProfileData.HasGodBoxBeenSeen(missionGodboxID)){
						return false;
				}

				// A box whose goal the player already reached, per
				// HasFulfilledConditionsPreviously, is refused even though it has never been seen.
				if(HasFulfilledConditionsPreviously( godBoxData ))
				{
					return false;
				}

				// Missionrequriementid and Missionstatusrequired are read with the same index, so
				// the status array needs at least as many entries as the ID array.
				int numberOfConditions = godBoxData.Missionrequriementid.Length;

				// Counts requirements whose mission is neither active in MissionManager nor listed
				// in PassiveMissionManager.
				int mainMissionFailedCheck = 0;
				// Counts requirements whose ID differs from a non-empty entryMission; stays 0 when
				// entryMission is empty.
				int entryMissionCheck = 0;
					
				int passedChecks = 0;
				for(int i = 0 ; i < numberOfConditions; i++){

						string missionId = godBoxData.Missionrequriementid[i];
						// A "None" entry ends the loop at once and hands the decision to
						// HasFulfilledCustomConditions, ignoring the counts from earlier entries
						// and any later entries.
						if(missionId == "None"){
							return HasFulfilledCustomConditions( godBoxData );
						}

						if(Singleton<MissionManager>.Instance.isMissionActive( missionId ) ||
							Singleton<PassiveMissionManager>.Instance.isMissionInList( missionId ))
						{		
							// "Any" passes for every state, as long as the mission is active or
							// listed.
							if(godBoxData.Missionstatusrequired[i] == "Any"){
								passedChecks++;
							}
							else
							{
								MissionStatus missionStatus;
								// Active-mission status is tried first; the passive status map is
								// checked only if the ID is missing there. An ID found in neither
								// map adds nothing to any counter.
								if(Singleton<MissionManager>.Instance.MissionStatus.TryGetValue( missionId, out missionStatus ))
								{
									// The state's ToString() name is compared as text, so the data
									// string must match the member name exactly, including case.
									if(missionStatus.missionState.ToString() == godBoxData.Missionstatusrequired[i])
									{
										passedChecks++;
									}
								}
								else 
								{
									PassiveMissionStatus passiveMissionStatus;
									if(Singleton<PassiveMissionManager>.Instance.PassiveMissionStatus.TryGetValue( missionId, out passiveMissionStatus)){
										if(passiveMissionStatus.passiveMissionState.ToString() == godBoxData.Missionstatusrequired[i]){
											passedChecks++;
										}
									}
								}
							}
	                    }
						else
						{
							mainMissionFailedCheck++;
						}

						//We can check if it is necesary to relaunch for the entry mission
						if(!string.IsNullOrEmpty(entryMission) && entryMission != missionId){
							entryMissionCheck++;
						}
				}

				// Refuses when no listed mission is active, or when entryMission is given and
				// matches none of the IDs. Example: IDs {A, B} with entryMission C give
				// entryMissionCheck 2 of 2, so false; with entryMission A it is 1 of 2 and the
				// check goes on. An empty ID array makes both sides 0, so the result is false.
				if(mainMissionFailedCheck == numberOfConditions || entryMissionCheck == numberOfConditions){
					return false;
				}

				// Example: A active with status "Any" and B not active give passedChecks 1 and
				// mainMissionFailedCheck 1 of 2, so the result is true.
				if(passedChecks <= 0){
					return false;
				}

				return true;
			}

			// Reached only when the ID has no entry in GodboxDataMap.
			GameLog.LogError("There is no godbox data for type: "+missionGodboxID);
			return false;
	}

	/// <summary>
	/// Checks that DataManager exists, looks the data up, gates it through CanExecuteGodBox, then
	/// displays it with the caller's callbacks. Returns false when refused or when DataManager is
	/// missing; an ID with no data returns true without showing anything.
	/// </summary>
	public bool RequestGodBoxDisplay( GodBoxID missionGodboxID, string entryMission = "", System.Action onCloseAction = null, System.Action onOpenAction = null)
	{
		if(Singleton<DataManager>.Instance == null) {
			GameLog.LogError("Unable to request GodBoxDisplay because DataManager is null");
            return false;
		}
	
		GodBoxDataData godBoxData;
		if(Singleton<DataManager>.Instance.GodboxDataMap.TryGetValue( missionGodboxID, out godBoxData )){
			if(!CanExecuteGodBox(missionGodboxID, entryMission, godBoxData))
			{
				return false;
			}

			DisplayGodBox(godBoxData, onCloseAction, onOpenAction);
			return true;
		}

		return true;

	}	


	#endregion

	#region Public Void Methods

	/// <summary>
	/// Overload without caller callbacks; a one-argument call binds here rather than to the
	/// optional-parameter overload. The box is marked seen before the scene loads, so
	/// CanExecuteGodBox refuses it from then on even if loading never completes.
	/// </summary>
	public void DisplayGodBox(GodBoxDataData godboxData)
	{
		this._currentGodBoxData = godboxData;
		this.CurrentGodBoxID = godboxData.GODBOXID;
		Singleton<ProfileManager>.Instance.LocalProfileData.SaveGodBoxSeenData(godboxData.GODBOXID);

		// GetOnOpenAction runs its camera-focus side effect right here, during display, and
		// returns null.
		System.Action onOpenAction = GetOnOpenAction(godboxData);
		// Built now but run on close; the per-ID follow-up is created only then, so it looks up
		// whichever scene controller is current at close time.
		System.Action onCloseAction = delegate() {
			System.Action onCloseGodBox = GetOnCloseAction(godboxData);
			if(onCloseGodBox != null){
				onCloseGodBox();
			}
			// Reset after the follow-up, so isGodBoxOpen is still true while the follow-up runs.
			CurrentGodBoxID = GodBoxID.None;
		};

		GodBoxSceneModel model = new GodBoxSceneModel() 
		{
			GodBoxData = godboxData,
			OnCloseAction = onCloseAction,
			OnOpenAction = onOpenAction
		};

		OnGodBoxDisplay( model );
	}


	/// <summary>
	/// Same flow, but combines the caller's callbacks with the built-in ones. Delegate += keeps the
	/// caller's close action first, so it runs before the per-ID follow-up and the reset; a null
	/// caller action leaves only the built-in one.
	/// </summary>
	public void DisplayGodBox(GodBoxDataData godboxData, System.Action onCloseAction = null, System.Action onOpenAction = null)
	{
		this._currentGodBoxData = godboxData;
		this.CurrentGodBoxID = godboxData.GODBOXID;
		Singleton<ProfileManager>.Instance.LocalProfileData.SaveGodBoxSeenData(godboxData.GODBOXID);
		// GetOnOpenAction returns null, so this only triggers its side effect and onOpenAction
		// keeps the caller's value, which may be null.
		onOpenAction += GetOnOpenAction(godboxData);
		onCloseAction += delegate() {
			System.Action onCloseGodBox = GetOnCloseAction(godboxData);
			if(onCloseGodBox != null){
				onCloseGodBox();
			}
				
			CurrentGodBoxID = GodBoxID.None;
		};

		GodBoxSceneModel model = new GodBoxSceneModel() 
		{
			GodBoxData = godboxData,
			OnCloseAction = onCloseAction,
			OnOpenAction = onOpenAction
		};

		OnGodBoxDisplay( model );
	}

	/// <summary>
	/// Every path returns null; the listed IDs instead call CheckInListMissionsForCameraFocus
	/// immediately, at display time. Other IDs do nothing.
	/// </summary>
	private System.Action GetOnOpenAction(GodBoxDataData godboxData)
	{
		System.Action onOpenAction = null;
		switch(godboxData.GODBOXID)
		{
			case GodBoxID.DepartmentSelectionButton:
			{
				Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus();
			}
			break;
			case GodBoxID.StaffRemovalButton:
			case GodBoxID.StaffAddButton:
			{
				Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus();
			}
			break;
		}

		return onOpenAction;
	}

	/// <summary>
	/// Works on the last displayed box, even one already closed, and acts only for
	/// RushDepartmentButton by closing all additive scenes. Does nothing if no box has been
	/// displayed yet.
	/// </summary>
	public void RequestGodBoxRefresh()
	{
		if(_currentGodBoxData == null){
			return;
		}

		GodBoxID godboxId = _currentGodBoxData.GODBOXID;

		switch(godboxId){
			case GodBoxID.RushDepartmentButton:
			{
				Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenes();
			}
			break;
		}
	}

	/// <summary>
	/// Shows the loading overlay first, then starts the additive load of the god box scene as a
	/// coroutine on this component, passing the model so the scene gets the data and callbacks.
	/// </summary>
	private void OnGodBoxDisplay(GodBoxSceneModel model)
	{
		Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync ( SceneIndexEnum.GodBoxesScene, model, false, false, true));
	}
		
	#endregion

	#endregion 

	#region Public Methods
	
	#region Public Boolean Methods

	/// <summary>
	/// True from display until the close callback resets CurrentGodBoxID.
	/// </summary>
	public bool isGodBoxOpen(){
		return CurrentGodBoxID != GodBoxID.None;
	}

	#endregion

	#region Private Boolean Methods

	/// <summary>
	/// Returns true when the box's goal is already met, so CanExecuteGodBox skips it. For every ID
	/// except DepartmentContentUnlocker, the requirement IDs are scanned first. A "None" entry
	/// returns false at once, skipping the per-ID checks below, and any completed mission returns
	/// true. Example: IDs {A, None} with A completed give true; {None, A} give false.
	/// </summary>
	private bool HasFulfilledConditionsPreviously(GodBoxDataData godboxData)
	{
		if(godboxData.GODBOXID != GodBoxID.DepartmentContentUnlocker)
		{
			int length = godboxData.Missionrequriementid.Length;
			for (int i = 0; i < length; i++) {

				//if its set to none it will check the actual conditions
				if(godboxData.Missionrequriementid[i] == "None")
				{
					return false;
				}
				if(Singleton<MissionManager>.Instance.MissionHasBeenCompleted(godboxData.Missionrequriementid[i])){
					return true;
				}
			}
		}

		// Reached when no listed mission was completed and no "None" entry was hit, and directly
		// for DepartmentContentUnlocker.
		switch(godboxData.GODBOXID)
		{
			case GodBoxID.StaffRemovalButton:
			{
				// Needs the hospital main view as the current scene; otherwise it logs and falls
				// through to false.
				HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
				if(hospitalController != null){
					DepartmentContainerLogic reception = hospitalController.GridLogic.GetFirstDepartmentOfType(DepartmentType.RECEPTION);
					// Reads slot 0 of the first reception. This assumes a reception exists and has
					// at least one staff slot. The step is behind once Nurse_Barry no longer sits in it.
					if(reception.CurrentDepartment.UiConfig.editStaffLogic.StaffSlots[0].State == StaffSlotController.SlotState.Available  || reception.CurrentDepartment.UiConfig.editStaffLogic.StaffSlots[0].CurrentStaffData.StaffTypeID != "Nurse_Barry"){
						return true;
					}
				}else 
				{
					GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
				}
			}
			break;

			case GodBoxID.StaffAddButton:
			{
				HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
				if(hospitalController != null){
					// A missing break room leaves the result false, so the box can still be shown.
					DepartmentContainerLogic breakRoom = hospitalController.GridLogic.GetFirstDepartmentOfType(DepartmentType.BREAK_ROOM);
					// A first break-room slot that is no longer free counts as already handled, so
					// this pop-up is then suppressed.
					if(breakRoom != null && breakRoom.CurrentDepartment.UiConfig.editStaffLogic.StaffSlots[0].State != StaffSlotController.SlotState.Available){
						return true;
					}
				}else 
				{
					GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
				}
			}
			break;
	
			case GodBoxID.DepartmentContentUnlocker:
			{
				// Owning at least one emergency room, ICU or clean room counts as already met.
				int cleanRooms = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EMERGENCY_ROOM);
				int icuRooms = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.ICU);
				int emergencyRooms =  Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.CLEAN_ROOM);
				if(cleanRooms > 0 || icuRooms > 0 || emergencyRooms > 0)
				{
					return true;
				}
			}
			break;


		}

		return false;
	}

	/// <summary>
	/// Called only from CanExecuteGodBox on a "None" requirement. IDs without a case here return
	/// true, so such boxes show whenever they pass the seen and already-met checks.
	/// </summary>
	private bool HasFulfilledCustomConditions(GodBoxDataData godboxData)
	{
		switch(godboxData.GODBOXID)
		{
			case GodBoxID.DepartmentContentUnlocker:
			{
				return canExecuteGodBoxForDepartmentPrerequisites(godboxData.GODBOXID, DepartmentType.EMERGENCY_ROOM);
			}			
		}

		return true;
	}

	/// <summary>
	/// Returns false when RoomsTypeDataMap has no entry for the department. Otherwise it adds a new
	/// DepartmentPrerequisiteValidationLogic component to this object and asks it whether all
	/// prerequisites are done. Repeated calls therefore add more components.
	/// </summary>
	private bool canExecuteGodBoxForDepartmentPrerequisites(GodBoxID godboxId, DepartmentType departmentToCheck)
	{
		DepartmentDataEntriesData department = null;
		
		if(Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(departmentToCheck, out department))
		{
			DepartmentPrerequisiteValidationLogic prerequisiteValidation = gameObject.AddComponent<DepartmentPrerequisiteValidationLogic>();
			prerequisiteValidation.InitPrerequisitesData(department,1);
			if(prerequisiteValidation.AreAllPrerequisitesDone())
			{
				return true;
			}
		}		

		return false;
	}


	#endregion 

	#region Private System.Action Methods

	/// <summary>
	/// Maps the box ID to a follow-up that runs after the box closes, mostly opening or clicking
	/// the UI the box pointed at and highlighting its button through HighlightManager. Each
	/// delegate fetches its scene controller when it runs and only logs an error when that scene is
	/// not there. IDs without a case return null, so closing only resets CurrentGodBoxID.
	/// </summary>
	private System.Action GetOnCloseAction(GodBoxDataData godboxData)
	{
		System.Action onCloseAction = null;

		switch(godboxData.GODBOXID){
			case GodBoxID.AcceptNameChangeButton:
			{
				//We want right away to show the mission where we edit the name
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
						hospitalController.HudLogic.OnButtonClick(HospitalTopBarButtons.MISSIONS);

					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}
				};
			}
			break;
			case GodBoxID.ResearchTopics:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
						hospitalController.HudLogic.OnButtonClick(HospitalTopBarButtons.RESEARCH);
					}else 
					{
						GameLog.LogError("Trying to open research topic when we aren't on the Hospital main view!");
					}
				};
			}
			break;
			case GodBoxID.StoreDepartmentButton:
			
			{
				onCloseAction = delegate() 
				{
					// Uses the last on-screen store scene rather than CurrentSceneController. It
					// selects the operating room in the hospital view, then closes the additive
					// scenes.
					StoreController storeController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.StoreScene) as StoreController;
					if(storeController != null){
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
						storeController.StoreModel.hospitalController.SetSelectionState( DepartmentType.OPERATING_ROOM );
						Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenes();
					}else 
					{
						GameLog.LogError("Trying to use the store controller when we aren't on that scene");
					}
				};
			}
			break;
			case GodBoxID.DepartmentSelectionButton:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.OperatingRoom);
						// Depends on a placement having been chosen before the box opened; a null
						// placement only logs.
						DepartmentObjectLogic departmentObject = hospitalController.GridLogic.LastPlacementSelectedForConstruction;
						if(departmentObject != null)
						{
							departmentObject.Container.SelectAndBuildRoom();

						}else 
						{
							GameLog.LogError("No department selected for build, the godbox flow was broken before this!");
						}

					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}
				};
			}
			break;
			case GodBoxID.PreEditModeButton:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						// Additive scenes are closed before the edit-mode button is clicked and
						// highlighted.
						Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenes();
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonUpgrade);
						hospitalController.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
						ButtonHighlightController buttonHighlight = hospitalController.HudLogic.EditModeButton.GetComponent<ButtonHighlightController>();
						string highlightId = buttonHighlight.HighlightID;
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(highlightId);

					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}
				};
			}
			break;
			case GodBoxID.RushDepartmentButton:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenes();
						hospitalController.FinishCurrentDepartmentProcess();
						Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonUpgrade);
						DepartmentGroupMenuButtonLogic instantFinishButton = hospitalController.DepartmentGroupLogic.GetDepartmentButtonOfType(DepartmentGroupMenuButtons.FINISH);
						ButtonHighlightController instantFinishButtonHighlight = instantFinishButton.GetComponent<ButtonHighlightController>();
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(instantFinishButtonHighlight.HighlightID);
					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}	
				};
			}
			break;
			case GodBoxID.StaffRemovalButton:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						DepartmentContainerLogic reception = hospitalController.GridLogic.GetFirstDepartmentOfType(DepartmentType.RECEPTION);
						// Clicks the first reception staff slot, the same slot
						// HasFulfilledConditionsPreviously inspects for this ID.
						reception.CurrentDepartment.UiConfig.editStaffLogic.StaffSlots[0].onClickSlot();

					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}
				};
			}
			break;

			case GodBoxID.StaffAddButton:
			{
				onCloseAction = delegate() 
				{
					HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
					if(hospitalController != null){
						DepartmentContainerLogic breakRoom = hospitalController.GridLogic.GetFirstDepartmentOfType(DepartmentType.BREAK_ROOM);
						// Clicks the first break-room staff slot, the same slot
						// HasFulfilledConditionsPreviously inspects for this ID.
						breakRoom.CurrentDepartment.UiConfig.editStaffLogic.StaffSlots[0].onClickSlot();
					}else 
					{
						GameLog.LogError("Trying to open the mission tab when we aren't on the Hospital main view!");
					}
				};
			}
			break;

			case GodBoxID.PassiveStaffButton:
			{
				onCloseAction = delegate() 
				{
					MissionMainSceneController missionController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.MissionMainScene) as MissionMainSceneController;
					if(missionController != null){
						// Opens staff slot 0 of the mission description, then highlights that
						// slot.
						StaffSlotController staffSlotController = missionController.UILogic.MissionDescriptionLogic.missionStaffController.GetStaffSlotIndex(0);
						staffSlotController.onClickSlot();

						ButtonHighlightController staffSlotButtonHighlight = staffSlotController.GetComponent<ButtonHighlightController>();
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(staffSlotButtonHighlight.HighlightID);
					}else 
					{
						GameLog.LogError("Trying to access the mission screen when it isn't open!");
					}
				};
			}
			break;
			// Both IDs share one follow-up: press the mission description's button, then highlight
			// it.
			case GodBoxID.RushPassiveMissionButton:
			case GodBoxID.SnippetMissionButton:
			{
				onCloseAction = delegate() 
				{
					MissionMainSceneController missionController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.MissionMainScene) as MissionMainSceneController;
					if(missionController != null){
						missionController.UILogic.MissionDescriptionLogic.onButtonClick();
						ButtonHighlightController missionButtonHighlight = missionController.UILogic.MissionDescriptionLogic.button.GetComponent<ButtonHighlightController>();
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(missionButtonHighlight.HighlightID);

					}else 
					{
						GameLog.LogError("Trying to access the mission screen when it isn't open!");
					}
				};
			}
			break;
			case GodBoxID.StaffTrainingButton:
			{
				//We want right away to show the staff screen
				onCloseAction = delegate() 
				{
					StaffCollectionController staffController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.StaffCollectionScene) as StaffCollectionController;
					if(staffController != null){
						// Finds the created card for this staff type ID, opens its info scene, and
						// highlights the card.
						StaffInfoCard barryCard = staffController.GetSpecificCreatedCard("Nurse_Barry");
						barryCard.onStaffMoreInfoSceneButtonClick();

						ButtonHighlightController buttonHighlight = barryCard.GetComponent<ButtonHighlightController>();
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(buttonHighlight.HighlightID);

					}else 
					{
						GameLog.LogError("Trying to access the staff collection screen when it isn't open!");
					}
				};
			}
			break;
			case GodBoxID.StaffInfoButton:
			{
				onCloseAction = delegate() 
				{
					StaffMoreInfoSceneController staffInfoController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.StaffInfoScene) as StaffMoreInfoSceneController;
					if(staffInfoController != null){

						staffInfoController.CanvasLogic.OnDedicationCardUsed();
						// Highlights the second training button, so the list needs at least two
						// entries.
						ButtonHighlightController buttonHighlight = staffInfoController.CanvasLogic.TrainingButtonList[1].GetComponent<ButtonHighlightController>();
						Singleton<HighlightManager>.Instance.RequestHighlightInteraction(buttonHighlight.HighlightID);

					}else 
					{
						GameLog.LogError("Trying to access the staff info screen when it isn't open!");
					}
				};
			}
			break;

			case GodBoxID.MissionStructureButton:
			{
				// Only checks that the mission screen is on screen; it performs no action.
				onCloseAction = delegate() 
				{
					MissionMainSceneController missionController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreenOfType( SceneIndexEnum.MissionMainScene) as MissionMainSceneController;
					if(missionController == null)
					{
						GameLog.LogError("Trying to access the mission screen when it isn't open!");
					}
				};
			}
			break;
			// All three QTE IDs resume the QTE in the current brief scene.
			case GodBoxID.QteButton:
			case GodBoxID.QteSlider:
			case GodBoxID.QtePaddle:
			{
				onCloseAction = delegate() 
				{
					BriefSceneController briefController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as BriefSceneController;
					if(briefController != null){
						briefController.resumeQteFast();
					}else 
					{
						GameLog.LogError("Can't access to the operation scene!");
					}
				};
			}
			break;
		}

		return onCloseAction;
	}

	#endregion

	#endregion 
		
}
