/*
 * Defines the model handed to the mission scene and the controller that runs that scene's
 * lifecycle. InitSequence runs once per controller: it builds a default model when none is given,
 * passes the model to the canvas logic, then hides hospital info and HUD buttons through the
 * model's hospital view controller. OnFocus hides them again whenever the scene regains focus, and
 * OnDispose shows them and re-activates input. Every lifecycle method reaches through the model's
 * sceneController, which the default model does not set.
 */
using System.Collections;
using UnityEngine;

public class MissionMainSceneModel : SceneModel
{
    public HospitalMainViewController sceneController;
    public ProfileActiveMissionData selectedMission;
    public ProfileProcessingPassiveMissionData selectedPassiveMission;
    public ProfileActiveGrindMissionData selectedGrindMission;
    public bool startWithTaskTabSelected;

    /// <summary>
    /// All three mission selections start null, so a freshly built model opens with nothing chosen.
    /// </summary>
    public MissionMainSceneModel()
    {
        sceneIndex = SceneIndexEnum.MissionMainScene;
        selectedMission = null;
        selectedPassiveMission = null;
        selectedGrindMission = null;
        startWithTaskTabSelected = false;
    }
}

public class MissionMainSceneController : SceneController
{
    [SerializeField]
    private MissionMainCanvasLogic _uiLogic;
    /// <summary>
    /// Typed view of _sceneModel; the "as" cast yields null for any other SceneModel subtype, and
    /// the HUD calls after it would then throw.
    /// </summary>
    private MissionMainSceneModel _missionModel;
    public MissionMainCanvasLogic UILogic
    {
        get
        {
            return _uiLogic;
        }
    }

    public override IEnumerator InitSequence(SceneModel model)
    {
        // The guard makes repeated calls do nothing, so Init and the HUD changes happen only once.
        if (!_isInitialized)
        {
            if (model == null)
            {
                MissionMainSceneModel missionModel = new MissionMainSceneModel();
                model = missionModel;
            }
            _sceneModel = model;
            _missionModel = _sceneModel as MissionMainSceneModel;
            _uiLogic.Init(this, _missionModel);
            // Hidden while the mission screen is open; ReEnableInfoDisplay, called from OnDispose,
            // turns it back on.
            _missionModel.sceneController.PlayerHudLogic.ToggleHospitalInfo(false);
            _missionModel.sceneController.HudLogic.SetButtonGroupActivation(false, false, false);
            _missionModel.sceneController.DeselectLastRoom();
            _isInitialized = true;
        }
        yield break;
    }

    public void ReEnableInfoDisplay()
    {
        _missionModel.sceneController.PlayerHudLogic.ToggleHospitalInfo(true);
    }

    public override void OnBackTransition()
    {
        // The sound plays before the base transition and the analytics event is sent after it.
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false, AudioEventsType.None, false, false);
        base.OnBackTransition();
        Singleton<AnalyticsManager>.Instance.UiElement("MISS_001");
    }

    public override IEnumerator OnPostLoading()
    {
        Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.MissionReel);
        // Input is also deactivated in OnFocus and is only re-activated in OnDispose.
        Singleton<InputManager>.Instance.DeactivateInput(true);
        _uiLogic.onPostLoadingScene();
        yield break;
    }

    public override IEnumerator OnDispose()
    {
        _uiLogic.gameObject.SetActive(false);
        ReEnableInfoDisplay();
        Singleton<InputManager>.Instance.ActivateInput();
        // Turns the first two button groups back on, undoing the all-false call made in
        // InitSequence.
        _missionModel.sceneController.HudLogic.SetButtonGroupActivation(true, true, false);
        yield break;
    }

    public override void OnFocus()
    {
        _missionModel.sceneController.PlayerHudLogic.toggleTrainingCardsInfo(false);
        _missionModel.sceneController.PlayerHudLogic.ToggleHospitalInfo(false);
        _missionModel.sceneController.ToggleCamerasOnOff(true, new Camera[0]);
        _uiLogic.onMissionSceneFocus();
        Singleton<InputManager>.Instance.DeactivateInput(true);
        // Locked states are rebuilt on every focus, so changes made while another scene was on top
        // show up here.
        _uiLogic.refreshLockedStateForAllMissions();
        base.OnFocus();
    }
}
