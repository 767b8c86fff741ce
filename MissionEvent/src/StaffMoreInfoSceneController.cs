/*
 * Runs a staff detail scene. InitSequence stores the incoming model, or a default one with staff
 * id 0, and hides the previous scene's camera. It then sets up the HUD, initializes the canvas and
 * subscribes the canvas to slot-manager data changes; OnDispose removes that subscription. While
 * the scene is active, Update asks the canvas each frame whether training state needs a forced
 * refresh, and every three seconds it regenerates staff energy and refreshes the energy display.
 * The remaining public methods open store scenes or offer pop-ups, or push training and energy
 * changes to the hospital controller carried by the model.
 */
using System.Collections;
using UnityEngine;

public class StaffMoreInfoSceneController : SceneController
{
    /*****************************************************************************/
    /*                                 Variables                                 */
    /*****************************************************************************/
    #region Variables

    private const float _updateEnergyInfoCycle = 3;
    /// <summary>
    /// Passed as the pop-up's titleTextKey rather than shown directly.
    /// </summary>
    private const string _energyOfferPopUpTitle = "StaffInfo/Staff_Info_Energy_Offer_Title";

    [SerializeField] private TrainingCanvasLogic _canvasLogic;
    /// <summary>
    /// Each entry's TryToDeactivate is called after initialization and again on every OnFocus.
    /// </summary>
    [SerializeField] private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    private StaffMoreInfoSceneModel _staffMoreInfoModel;

    /// <summary>
    /// Seconds since the last energy check. It is reset to 0 instead of reduced by the cycle, so
    /// overshoot is dropped: reaching 3.02 s discards the extra 0.02 s.
    /// </summary>
    private float _updateEnergyInfoElapsedTime;

    public TrainingCanvasLogic CanvasLogic { get { return _canvasLogic; } }

    #endregion
    /*****************************************************************************/
    /*                                  Methods                                  */
    /*****************************************************************************/
    #region Methods

    public override IEnumerator InitSequence(SceneModel model)
    {
        // Guards against running twice, which would also add the slot-manager handler a second
        // time.
        if (_isInitialized == false)
        {
            //get training model from sender
            if (model == null)
            {
                model = new StaffMoreInfoSceneModel() { staffId = 0 };
            }
            _sceneModel = model;
            // The rest of the class reads through _staffMoreInfoModel, so the model is expected to
            // be a StaffMoreInfoSceneModel.
            _staffMoreInfoModel = model as StaffMoreInfoSceneModel;

            // Disable Last Camera
            Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);
            
            _staffMoreInfoModel.hospitalController.PlayerHudLogic.toggleTrainingCardsInfo(true);
            _staffMoreInfoModel.hospitalController.PlayerHudLogic.ToggleResourceItemsInfo(false);

            // Init Main Canvas
            yield return StartCoroutine(_canvasLogic.Init(this, _staffMoreInfoModel));

            // Subscribe slot manager's data changed event to update cached and displayed owned amounts
            Singleton<SlotManager>.Instance.onPlayerDataChanged += _canvasLogic.updateOwnedAmounts;

            // Runs only after the canvas coroutine has finished.
            OverrideButtonsConfigurationForFTUE();

            _isInitialized = true;
        }
    }

    public override IEnumerator OnDispose()
    {
        // Removes the handler added in InitSequence, so slot data changes stop reaching the canvas
        // once the scene is disposed.
        Singleton<SlotManager>.Instance.onPlayerDataChanged -= _canvasLogic.updateOwnedAmounts;

        // Returns the base enumerator instead of yielding it, so the caller runs the base dispose
        // sequence directly.
        return base.OnDispose();
    }

    public void OverrideButtonsConfigurationForFTUE()
    {
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

    public override void Update()
    {
        base.Update();

        // Called every frame, unlike the energy check below.
        _canvasLogic.checkForForceTrainingStateRefresh();

        _updateEnergyInfoElapsedTime += Time.deltaTime;
        // At 60 frames per second this branch runs about once every 180 frames.
        if (_updateEnergyInfoElapsedTime >= _updateEnergyInfoCycle)
        {
            checkForEnergyInfoUpdate();
            _updateEnergyInfoElapsedTime = 0;
        }
    }

    /// <summary>
    /// The regenerator updates stored energy first, so the canvas check that follows sees the
    /// regenerated values.
    /// </summary>
    public void checkForEnergyInfoUpdate()
    {
        _staffMoreInfoModel.hospitalController.StaffEnergyRegenerator.doUpdateStaffEnergy();
        _canvasLogic.checkForEnergyInfoUpdate();
    }

    public override void OnBackTransition()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        base.OnBackTransition();
    }

    public void onNotEnoughEnergyConsumable(ConsumableType consumableType)
    {
        showConsumableOfferPopUp(consumableType);
    }

    private void showConsumableOfferPopUp(ConsumableType consumableType)
    {
        StoreOfferPopUpModel storeOfferPopUpModel = new StoreOfferPopUpModel
        {
            HospitalController = _staffMoreInfoModel.hospitalController,
            titleTextKey = _energyOfferPopUpTitle,
            onDeclineAction = onConsumableOfferPopUpClosed,
            onForceCloseAction = onConsumableOfferPopUpClosed
        };

        // Collects every offer whose consumable type matches. If none match, the pop-up is still
        // shown with an empty OfferId list.
        foreach(StoreOfferConsumableEntriesData offerData in Singleton<DataManager>.Instance.StoreOfferConsumableEntriesDataMap.Values)
        {
            if(offerData.CONSUMABLETYPE == consumableType)
            {
                storeOfferPopUpModel.OfferId.Add(offerData.Offerid);
            }
        }

        Singleton<PopUpManager>.Instance.ShowPopUp(storeOfferPopUpModel);
    }

    /// <summary>
    /// Both decline and force-close end here, so energy buttons are refreshed however the offer
    /// pop-up is dismissed.
    /// </summary>
    private void onConsumableOfferPopUpClosed()
    {
        _canvasLogic.updateEnergyButtonsState();
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }

    public void onGetMoreTrainingCards()
    {
        StartCoroutine(loadStoreScene(StoreTabsType.Recruitment));
    }

    public void onGetMoreCash()
    {
        StartCoroutine(loadStoreScene(StoreTabsType.Consumables));
    }

    private IEnumerator loadStoreScene(StoreTabsType storeTabToShow)
    {
        StoreSceneModel model = new StoreSceneModel
        {
            hospitalController = _staffMoreInfoModel.hospitalController,
            storeInitTab = storeTabToShow,
            disableOtherTabsButConsumables = true
        };

        // Adds the store scene asynchronously; this coroutine finishes when the scene transition
        // manager's AddSceneAsync coroutine finishes.
        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model));
    }

    public void onNotEnoughCurrencyToRefillEnergy()
    {
        StartCoroutine(loadStoreScene(StoreTabsType.Currencies));
    }

    /// <summary>
    /// Refreshes training cards, upgrades and energy before the base focus handling runs.
    /// </summary>
    public override void OnFocus()
    {
        _canvasLogic.resetTrainingCardsData();
        _canvasLogic.checkAvailableUpgrades();
        _canvasLogic.updateAllEnergyOwned();
        _staffMoreInfoModel.hospitalController.PlayerHudLogic.toggleTrainingCardsInfo(true);

        OverrideButtonsConfigurationForFTUE();
        base.OnFocus();
    }

    public void removeStaffFromDepartment(int wing, int roomNumber, int staffId)
    {
        _staffMoreInfoModel.hospitalController.RemoveStaffFromDepartment(wing, roomNumber, staffId);
    }

    public bool addStaffToDepartment(int wing, int roomNumber, int staffId)
    {
        return _staffMoreInfoModel.hospitalController.addStaffToRoom(wing, roomNumber, staffId);
    }

    public void checkDepartmentStateAfterTrainingStatChange(int staffId)
    {
        // Continues only for staff assigned to a department and not assigned to a mission.
        if (MissionManager.isStaffAssigned(staffId) || !Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staffId))
        {
            return;
        }

        ProfileDepartmentData departmentData = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffId);
        // The wing id computed from the room number is the index into DepartmentContainerList.
        int wingId = DepartmentGridLogic.GetGridFromRoomNumber(departmentData.RoomNumber);
        DepartmentGridLogic departmentGridLogic = _staffMoreInfoModel.hospitalController.GridLogic;

        departmentGridLogic.DepartmentContainerList[wingId].UpdateStaffEfficiency();
        departmentGridLogic.DepartmentContainerList[wingId].refreshCurrentStaffStatsBonusFactor();
        departmentGridLogic.DepartmentContainerList[wingId].onStaffTrain();
    }

    public void checkStaffStateAfterTrainingStatChange(ProfileStaffData staffData, TrainingItemTypes trainingStat)
    {
        // The opposite filter from the department check: only staff on neither a mission nor a
        // department continue. Among those, only a Dedication change raises maximum energy.
        if (MissionManager.isStaffAssigned(staffData.StaffID) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staffData.StaffID))
        {
            return;
        }

        if (trainingStat == TrainingItemTypes.Dedication)
        {
            _staffMoreInfoModel.hospitalController.StaffEnergyRegenerator.onStaffMaxEnergyIncreased(staffData);
        }
    }

    public void refreshTrainingPointsAfterTrainingStatChange(TrainingItemTypes trainingType, int spentPoints)
    {
        // Negated so the HUD amount drops by the points spent; spending 5 passes -5.
        _staffMoreInfoModel.hospitalController.PlayerHudLogic.updateTrainingPointsInfo(trainingType, -spentPoints);
    }

    public void checkStaffStateAfterEnergyRecovery(ProfileStaffData staffData)
    {
        // Only staff on neither a mission nor a department are handed to the energy regenerator.
        if (MissionManager.isStaffAssigned(staffData.StaffID) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staffData.StaffID))
        {
            return;
        }

        _staffMoreInfoModel.hospitalController.StaffEnergyRegenerator.onStaffEnergyIncreased(staffData);
    }
    #endregion
}
