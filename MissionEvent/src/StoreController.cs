/*
 * Drives the store scene. InitSequence prepares it once from a StoreSceneModel, whether it was
 * opened over the hospital view or over the brief scene, and the back handlers undo that setup
 * when the player leaves. The model's storeController back-reference lets the scroll views reach
 * this controller. StoreContentLogic owns the tab content and currency attractors, and this class
 * only delegates to it. The model's hospitalController decides most branches: hospital HUD, sound
 * and camera work when it is set, and brief top-bar and drag-threshold handling otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using SelriNex.Unity.Helpers.PlayerData;
using SelriNex.Unity;
using System.Collections.Generic;
using System.Linq;

public class StoreController : SceneController
{
    //store GO animator
    [SerializeField]
    Animator StoreAnimator;

    [SerializeField]
    AssetLoaderAsyncOperation _loader;

    [SerializeField]
    StoreContentLogic _storeContentLogic;

    [Header("FTUE Management")]
    [SerializeField]
    protected GameObject _backButton;

    [SerializeField]
    ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    /// <summary>
    /// Same object as _sceneModel, kept typed as StoreSceneModel so the store fields need no cast.
    /// </summary>
    StoreSceneModel _storeModel;

    public GameObject BackButton
    {
        get { return _backButton; }
    }

    public StoreSceneModel StoreModel
    {
        get { return _storeModel; }
    }

    public override IEnumerator InitSequence(SceneModel model)
    {
        // The body runs only on the first call; later calls yield nothing, so the earlier setup
        // stays in place.
        if (!_isInitialized)
        {
            //Stop animator during init, timeScale can be different from last scene's one due to Training section
            StoreAnimator.enabled = false;

            // A null model opens the store with defaults: the Departments tab and no hospital or
            // brief controller, so neither branch below runs.
            if (model == null)
            {
                model = new StoreSceneModel();
            }

            _sceneModel = model;
            _storeModel = _sceneModel as StoreSceneModel;
            // Back-reference used by the scroll views and by the offline popup to call
            // OnBackTransitionFromOffer.
            _storeModel.storeController = this;

            //Store initialization
            yield return StartCoroutine(_storeContentLogic.Init(_storeModel, this));

            //Disable collider from ground and toggle last scene camera
            if (_storeModel.hospitalController != null)
            {
                // Turns off the previous scene's camera while the store sits over the hospital
                // view.
                Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

                //ToggleHudMission in Store Init
                _storeModel.hospitalController.PlayerHudLogic.toggleTrainingCardsInfo(true);
            }
            else if (_storeModel.briefController != null)
            {
                // The top bar shown here is hidden again in OnBackTransition.
                _storeModel.briefController.ManageTopBarHud(true);

                //Increase input drag threshold to allow mouse button and touch inputs
                Singleton<InputManager>.Instance.SetDragThresholdForHospital();

            }

            // Runs only after the content logic has finished initializing, because the
            // StartCoroutine above is awaited.
            DeactivateObjectsByMainThread();


            if (_storeModel.hospitalController != null)
            {
                _storeModel.hospitalController.PlayerHudLogic.ButtonOverrideForMainThread();
            }

            //Start animator
            StoreAnimator.enabled = true;

            // Hides the loading overlay, which CheckNetworkConnectionRoutine in the scroll views
            // also shows and hides.
            Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();

            // The hospital grid zooms out only when the mission manager's camera-focus check
            // returns false.
            if (_storeModel.hospitalController != null && !Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus())
            {
                _storeModel.hospitalController.GridLogic.ZoomOutInstantly();
            }

            //Initialization completed
            _isInitialized = true;
        }
    }

    //If any Tutorial is on top do not deactivate
    public void DeactivateObjectsByMainThread()
    {
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

    /// <summary>
    /// Queues the store tutorial and a department content unlocker god box, then runs the base
    /// post-loading step.
    /// </summary>
    public override IEnumerator OnPostLoading()
    {
            //Tutorial Management
            Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.Store);

            //GodBox
            Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.DepartmentContentUnlocker, string.Empty);

        return base.OnPostLoading();
    }

    public override void PlayUiVfx(RectTransform targetTransform, global::VFXManager.UIVfXAttractor.AttractorType uiAttractorType = global::VFXManager.UIVfXAttractor.AttractorType.None, bool singleInstance = true)
    {
        // Picks the first attractor of the requested type; its Attractor is where the effect is
        // sent, with the VFX id mapped from the same type.
        var attractorObj = _storeContentLogic.CurrencyVfxAttractors.FirstOrDefault(s => s.Type == uiAttractorType);
        Singleton<VFXManager>.Instance.PlayUIVfx(VFXManager.UIVfXAttractor.AttractorToVFXid(uiAttractorType), targetTransform, attractorObj.Attractor, singleInstance);
    }

    /// <summary>
    /// Back path used after a department offer is accepted and when the offline popup is declined.
    /// Unlike OnBackTransition, it skips the initialization, transition-availability and
    /// back-button checks.
    /// </summary>
    public void OnBackTransitionFromOffer()
    {
        if(_storeModel.hospitalController == null)
        {
            Singleton<InputManager>.Instance.SetDragThresholdForOperations();
        }
        base.OnBackTransition();

        // After a department offer, SetSelectionState has already run, so the hospital is in
        // selection state and no sound plays here.
        if (_storeModel.hospitalController != null && !_storeModel.hospitalController.IsInSelectionState())
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        }
    }

    //Canvas button input
    public override void OnBackTransition()
    {
        // Back input is ignored until init completes and while the transition manager can't start
        // a transition.
        if (_isInitialized && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition())
        {
            // With the back button hidden, the usual exit is unavailable, so back input opens the
            // exit-game popup or closes the popup on top.
            if (_backButton.gameObject.activeSelf)
            {
                if (_storeModel.hospitalController == null)
                {
                    Singleton<InputManager>.Instance.SetDragThresholdForOperations();
                }

                if (_storeModel.briefController != null)
                {
                    // The top bar stays up while the store reward popup is the current popup.
                    if(Singleton<PopUpManager>.Instance.CurrentPopUpController == null || Singleton<PopUpManager>.Instance.CurrentPopUpController.popUpIndex != PopUpSceneIndex.StoreRewardPopUpScene)
                    {
                        _storeModel.briefController.ManageTopBarHud(false);     
                    }
                }

                // The action runs once and is then cleared, so a later back transition doesn't
                // repeat it.
                if (_storeModel.OnBackTransitionAction != null)
                {
                    _storeModel.OnBackTransitionAction();
                    _storeModel.OnBackTransitionAction = null;
                }
                
                base.OnBackTransition();

                AudioEventsType buttonSfx = AudioEventsType.None;
                // Over the hospital, the select sound and the STOR_001 event happen only outside
                // selection state; otherwise the surgery select sound plays.
                if (_storeModel.hospitalController != null)
                {
                    if (!_storeModel.hospitalController.IsInSelectionState())
                    {
                        buttonSfx = AudioEventsType.ButtonSelectHospital;
                        Singleton<AnalyticsManager>.Instance.UiElement("STOR_001");
                    }
                    // Opens the hospital name change flow after leaving, when the model asked for
                    // it.
                    if (_storeModel.postDisplayHospitalPopup)
                    {
                        _storeModel.hospitalController.HospitalInfoMenuLogic.OnHospitalNameChangeButton();
                    }
                }
                else {
                    buttonSfx = AudioEventsType.ButtonSelectSurgery;
                }

                // buttonSfx is still None when the hospital is in selection state.
                Singleton<AudioManager>.Instance.PlaySFX(buttonSfx);
            }
            else
            {
                if (!Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
                {
                    _storeModel.hospitalController.DisplayExitGamePopUp();
                }
                else {
                    base.OnBackTransition();
                }
            }
        }
    }

    public AssetLoaderAsyncOperation GetAssetLoader() {
        return _loader;    
    }

    /// <summary>
    /// Forwards to the content logic, which owns the tabs.
    /// </summary>
    public void SetStoreTabFromType(StoreTabsType tabType)
    {
        _storeContentLogic.SetStoreTabFromType(tabType);
    }
}
