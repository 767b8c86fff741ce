/*
 * Runs a sequence of operation actions in order, wrapping each one in animations, fades, messages
 * and progress steps. Awake disables every configured action, and Start plays the opening
 * animation with a fade before it enables the first action. While an action is current, this class
 * feeds it LateUpdate ticks and touch input. When the action calls endOpAction, the controller
 * tears it down and plays its end animation, then starts the next action or, after the last one,
 * reports the wound ready. registerStage must be called before Start, since every step goes
 * through the stored OperationStage.
 */
using UnityEngine;
using System.Collections;
using System;

public class OperationActionController : MonoBehaviour {
    #region delegates
    /// <summary>
    /// Callback run by animationAndDelayedAction once its animation and fade have finished.
    /// </summary>
    public delegate void onEndAnimationHandler();
    #endregion
    
    #region Public attributes
    public Camera mainCamera;

    [HeaderAttribute("Animation Area")]
    public Animator animator;
    public string startAnimation;
    [HeaderAttribute("Operation Parts")]
    public OpActionsConfig[] operationActionsConfig;
    [HeaderAttribute("Tray Config")]
    public NewTrayController trayController;

    [Serializable]
    public class OpActionsConfig {
        public OperationActionBase opActionConfig;
        public string endAnimation;        
        public string startMessage;
        public string endMessage;
    }
    #endregion

    #region Internal attributes       
    /// <summary>
    /// Index into operationActionsConfig of the part now running or just finished;
    /// startPartAnimation compares it with the last index.
    /// </summary>
    private int _currentOpAction = 0;
    /// <summary>
    /// Action that receives updates and input; it is null between the end of one part and the start
    /// of the next, which makes the input and message methods do nothing.
    /// </summary>
    private OperationActionBase _currentOpActionsConfig;
    private OperationStage _operationstage;
    #endregion

    #region Monobehaviours methods
    void Awake() {

        for (int i = 0; i < operationActionsConfig.Length; i++) {
            // Every action gets a reference back to this controller and stays disabled until
            // startOpAction enables it.
            operationActionsConfig[i].opActionConfig.awakeActions(this);
            operationActionsConfig[i].opActionConfig.enabled = false;
        }
        if (trayController != null)
        {
            trayController.gameObject.SetActive(false);
        }
    }

    void Start() {
        // One progress step per configured part; endOpAction completes one step each time.
        _operationstage.setProgressSteps(operationActionsConfig.Length);
        // Fade in: alpha goes from 1 to 0 over the start animation, then afterStartAnim starts the
        // first part.
        StartCoroutine(animationAndDelayedAction(
            animator,
            startAnimation,
            true,
            true,
            afterStartAnim
        ));        
    }

    void afterStartAnim() {
        _operationstage.moveLineCameraToMainCamera();
        startOpAction(0);
    }

    void startOpAction(int part) {
        _currentOpAction = part;
        _currentOpActionsConfig = operationActionsConfig[_currentOpAction].opActionConfig;
        _currentOpActionsConfig.enabled = true;
        // The stage is handed over before internalStart, which uses it for glows, helpers and
        // feedback.
        _currentOpActionsConfig.registerStage(_operationstage);
        _currentOpActionsConfig.internalStart();
        WoundBase wound = _currentOpActionsConfig as WoundBase;
        if (wound != null)
        {
            wound.OnCameraFinishedMovement();
        }

        _operationstage.showMessage(operationActionsConfig[_currentOpAction].startMessage);
        _operationstage.operationChangeState();
    }

    void LateUpdate() {
        // Normal call to update visuals
        if (_currentOpActionsConfig != null) {
            _currentOpActionsConfig.internalLateUpdate(Time.deltaTime);
        }
    }

    public void endOpAction() {
        Singleton<VFXManager>.Instance.StopAllActiveVFX();
        _operationstage.StopSfxForActiveTool();
        _currentOpActionsConfig.EndRoutine();
        // Clearing it stops LateUpdate and input from reaching the finished action.
        _currentOpActionsConfig = null;
        _operationstage.ResetToolGlows();
        _operationstage.succeedProgressStep();

        // During a QTE the end animation waits; onEndQte starts it later.
        if (!_operationstage.IsOnQte)
        {
            startPartAnimation();
        }
    }

    void startNextPart() {
        startOpAction(_currentOpAction + 1);        
        _operationstage.moveLineCameraToMainCamera();
    }

    void endOpBlock() {        
        _operationstage.woundReady();
    }

    IEnumerator animationAndDelayedAction(Animator anim,string animationName,bool useFade,bool fadeDirEnter,onEndAnimationHandler onEndAnim) {
        // Without an animator or a state name nothing yields: the fade jumps to its end value and
        // onEndAnim runs at once, inside the StartCoroutine call.
        if(anim != null && !String.IsNullOrEmpty(animationName)) {
            // Block hud from moving just at this moment
            _operationstage.isCameraMoving = true;
            // Set fade initial value
            if(useFade) {
                _operationstage.setBlackOutAlpha(fadeDirEnter ? 1 : 0);
            }
            // Force animation restart
            anim.Play(animationName, 0, 0.0f);
            // Play takes effect on a later frame, so the loop waits until layer 0 reports the
            // requested state before reading its length.
            while(!anim.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
                yield return null;
            }
            //wait for animation transition
            float timer =0;


            float totalTime = anim.GetCurrentAnimatorStateInfo(0).length;
            // Example: for a 2 s state with fadeDirEnter true, t is 0.25 after 0.5 s and alpha is
            // 0.75; with fadeDirEnter false alpha would be 0.25.
            while(timer < totalTime) {
                timer += Time.deltaTime;
                if(useFade) {
                    float t = Mathf.Min(timer / totalTime, 1.0f);
                    _operationstage.setBlackOutAlpha(fadeDirEnter ? 1 - t : t);
                }
                yield return null;
            }
            

        } else {
            if(useFade) {
                _operationstage.setBlackOutAlpha(fadeDirEnter ? 0 : 1.0f);
        }
        }

        // Cleared on both paths before the callback runs.
        _operationstage.isCameraMoving = false;
        onEndAnim();
    }
    #endregion
    #region Action Controller Excute methods
    public void onPress(Vector2 fingerPos) {
        if (_currentOpActionsConfig != null) {
            _currentOpActionsConfig.onPress(fingerPos);
        }
        // The tool sound starts even when no action is current.
        _operationstage.PlaySfxForActiveTool();
    }

    public void onPressing(Vector2 fingerPos) {
        if (_currentOpActionsConfig == null) return;
        _currentOpActionsConfig.onPressing(fingerPos);
        Ray r = mainCamera.ScreenPointToRay(fingerPos);
        RaycastHit h;
        // Only hits on colliders that carry a MeshFilter reach checkHit, together with the screen
        // position, the filter and the hit data.
        if(Physics.Raycast(r,out h)) {
            MeshFilter opMeshFilter = h.collider.GetComponent<MeshFilter>();
            if (opMeshFilter != null) {
                _currentOpActionsConfig.checkHit(fingerPos, opMeshFilter, h);
            }
        }
    }

    public void onRelease() {
        if (_currentOpActionsConfig != null) {
            _currentOpActionsConfig.onRelease();
        }
        _operationstage.StopSfxForActiveTool();
    }
    #endregion
    #region Operation Action Interface
    public void registerStage(OperationStage stage) {
        _operationstage = stage;
    }

        public SpecialMessages getMistakeMessage() {
        // The three message getters return SpecialMessages.None when no action is current.
        if(_currentOpActionsConfig!=null)
            return _currentOpActionsConfig.getMistakeMessage();

        return SpecialMessages.None;
    }

    public SpecialMessages getWrongToolMessage() {
        if(_currentOpActionsConfig!=null)
            return _currentOpActionsConfig.getWrongToolMessage();

        return SpecialMessages.None;
    }


    public SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType) {
        if(_currentOpActionsConfig!=null)
            return _currentOpActionsConfig.getCorrectToolMessage(buttonType);

        return SpecialMessages.None;
    }

    public void onEndQte()
    {
      startPartAnimation();
    }

    void startPartAnimation()
    {
      // If not last action
      if (_currentOpAction < (operationActionsConfig.Length - 1)) {
        StartCoroutine(animationAndDelayedAction(
          animator,
          operationActionsConfig[_currentOpAction].endAnimation,
          false,
          false,
          startNextPart
          ));
      }
      else {
        // On the last part, an end-of-block stage skips the fade and pauses the timer; otherwise
        // the screen fades to black (alpha 0 to 1) over the end animation before woundReady.
        bool setFadeOut = _operationstage.isEndOperationBlock();
        //animation before end
        StartCoroutine(animationAndDelayedAction(
          animator,
          operationActionsConfig[_currentOpAction].endAnimation,
          !setFadeOut,
          false,
          endOpBlock
          ));

        if (setFadeOut) {
          _operationstage.endOperationPauseTimer();
        }
      }
      _operationstage.showMessage(operationActionsConfig[_currentOpAction].endMessage);
    }
    #endregion
}
