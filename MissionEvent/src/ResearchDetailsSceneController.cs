/*
 * Runs the research detail scene as an additive scene. InitSequence works only once: it falls back
 * to an empty ResearchDetailSceneModel when none is given, hides the previous scene's camera,
 * passes the model to the canvas logic and puts the hospital top bar into a reduced state. Focus
 * events re-check the node requirements and show resource info again. DisableBackTransition, which
 * the start button calls once a research is started or claimed, locks the back transition.
 * Disposal hides the canvas, removes SetRewardWithBonuses from campaignEndAction and turns top bar
 * buttons back on.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ResearchDetailsSceneController : SceneController {
    [SerializeField]
    private ResearchDetailsMainCanvasLogic _uiLogic = null;

    [SerializeField]
    private Animator _sceneIntroAnimator = null;

    [SerializeField]
    private CustomSFXController _onBackTransitionClickSfx = null;

    private ResearchDetailSceneModel _researchModel = null;

    private bool _backTransitionDisabled = false;

    public ResearchDetailsMainCanvasLogic UILogic {
        get { return _uiLogic; }
    }

    public override IEnumerator InitSequence(SceneModel model) {
        // The guard turns repeated calls into a no-op, because _isInitialized is set only at the
        // end of this block.
        if (!_isInitialized) {
            if (null == model) {
                model = new ResearchDetailSceneModel();
            }

            _sceneModel = model;
            // The model must be a ResearchDetailSceneModel or null, since the as-cast gives null
            // for any other SceneModel and later methods dereference _researchModel.
            _researchModel = _sceneModel as ResearchDetailSceneModel;

            //Toggle off the previous camera.
            Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

            _researchModel = _sceneModel as ResearchDetailSceneModel;
            if(null == _uiLogic) {
                GameLog.LogError("ResearchDetailsMainCanvasLogic is unassigned, null reference error.");
            } else {
                // Init UI 
                _uiLogic.Init(this, _researchModel);
            }

            // sceneController is the hospital main view, and if it is null that case is only
            // logged.
            HandleTopBarState(_researchModel.sceneController);

            if(_sceneIntroAnimator != null) {
                _sceneIntroAnimator.enabled = true;
            }

            _isInitialized = true;
        }
        yield break;
    }

    private void HandleTopBarState(HospitalMainViewController topBarController) {
        if(topBarController != null) {
            // While this scene is open, top bar button groups are hidden, the room selection is
            // cleared and resource item info is shown.
            topBarController.HudLogic.SetButtonGroupActivation(false, false, false);
            topBarController.DeselectLastRoom();
            topBarController.PlayerHudLogic.ToggleResourceItemsInfo(true);
        } else {
            GameLog.LogError("ResearchDetailSceneModel - Missing HospitalMainViewController. Unable to handle topbar visualization");
        }
    }

    public override void OnFocus() {
        base.OnFocus();
        if(null != _uiLogic) {  // Might be disabled, but the controller can still be on focus.
            _uiLogic.UpdateResearchNodeRequirementStatus();
        }

        // Resource info is switched on again at every refocus.
        if(_researchModel.sceneController != null) {
            _researchModel.sceneController.PlayerHudLogic.ToggleResourceItemsInfo(true);
        }
    }

    public override void OnBackTransition() {
        // Once DisableBackTransition has run, back requests are dropped without a sound and
        // without the base transition.
        if(_backTransitionDisabled) {
            return;
        }

        if(_onBackTransitionClickSfx != null) {
            _onBackTransitionClickSfx.PlaySFX();
        }

        base.OnBackTransition();
    }

    public override IEnumerator OnDispose() {
        _uiLogic.gameObject.SetActive(false);
        Singleton<ConsumableManager>.Instance.campaignEndAction -= UILogic.SetRewardWithBonuses;
        // Turns top bar buttons back on in case the start button left them off.
        ToggleTopBarInteractions(true);
        return base.OnDispose();
    }

    public void ToggleTopBarInteractions(bool enable) {
        if(_researchModel.sceneController != null) {
            _researchModel.sceneController.PlayerHudLogic.ToggleButtons(enable);
        }
    }

    /// <summary>
    /// Nothing in this class clears the flag, so the lock lasts for the life of this scene
    /// instance.
    /// </summary>
    internal void DisableBackTransition() {
        _backTransitionDisabled = true;
    }
}
