/*
 * Handles one surgical tool button in the operation HUD. A click is ignored while paused or during
 * a short lock that all buttons share. Otherwise, if the button is not already pressed, the click
 * checks the tool against the current stage's needed tools and shows the matching message and
 * animation. A wrong tool costs life unless the camera is moving, and every accepted click is then
 * reported to the controller. The button stays pressed until CancelHighlightedState resets it.
 * Init must run first to store the controller and animator.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class OperationHudButtonLogic : MonoBehaviour
{
    public OperationToolEntries buttonType;

    private OperationHudLogic _controller;
    private Animator _anim;
    private bool _isPressed = false;

    /// <summary>
    /// Static fields, so the lock spans all tool buttons: after any accepted click, every button
    /// ignores clicks for 0.15 seconds.
    /// </summary>
    private static float _lockSafeTime = 0.15f;
    private static bool _isLocked= false;

    public void Init(OperationHudLogic controller, bool mustDisableTool)
    {
        _controller = controller;
        _anim = this.gameObject.GetComponent<Animator>();
        _anim.SetTrigger("Normal");

        if (mustDisableTool)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnButtonClick()
    {
        if (_controller.IsPaused)
        {
            return;
        }

        // This is to avoid multiple spam clicks on a tool when it is deactivated.
        // Another solution could be to prevent re-clicks when the tool is deactivated but we decided to keep it like this for visual feedback purposes.
        if (_isLocked)
        {
            return;
        }

        // The lock starts before the pressed check, so a click on an already pressed button still
        // locks all buttons.
        StartCoroutine(SafeLockToolButton());

        if (_isPressed == false)
        {
            _isPressed = true;

            bool correctTool = true;
            // An empty needed-tool list accepts any tool; otherwise the button's tool must be in
            // the list.
            if(_controller.SceneController.operationController.CurrentOperationStage.CurrentNeededTool.Count > 0 
                && !_controller.SceneController.operationController.CurrentOperationStage.CurrentNeededTool.Contains(buttonType))
            {
                correctTool = false;
                _controller.SceneController.operationController.CurrentOperationStage.ShowWrongToolMessage();
            }
            else
            {
                correctTool = true;
                _controller.SceneController.operationController.CurrentOperationStage.ShowCorrectToolMessage(buttonType);
            }
            // Passes whether the tool was wrong.
            _controller.woundHelperLogic.hideHelper(!correctTool);

            if (correctTool)
            {
                // Feedback depends on progress: once MainNarrativeThread has reached
                // MissionCapForFeedback, the button plays Highlighted; for example, with cap 3 and
                // thread 5 it plays Highlighted, and with thread 2 it plays Pressed.
                if (_controller.MissionCapForFeedback <= ProfileManager.Instance.LocalProfileData.MainNarrativeThread)
                {
                    AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                    _anim.SetTrigger("Highlighted");
                }
                else
                {
                    AudioManager.Instance.PlaySFX(AudioEventsType.ToolSelected);
                    _anim.SetTrigger("Pressed");
                }
            }
            else
            {
                AudioManager.Instance.PlaySFX(AudioEventsType.WrongToolSelected);
                _anim.SetTrigger("Negative");

                if(!_controller.SceneController.operationController.CurrentOperationStage.isCameraMoving) // Don't take the damage if we are moving the camera to a new lesion.
                {
                    _controller.InflictLifeDamage(false);
                }
            }

            // The controller is notified for correct and wrong tools alike.
            _controller.OnButtonClick(buttonType);
        }
    }

    public void CancelHighlightedState()
    {
        _isPressed = false;
        _anim.SetTrigger("Normal");
    }

    /// <summary>
    /// Started from whichever button was clicked, but it only changes the shared static flag.
    /// </summary>
    static IEnumerator SafeLockToolButton()
    {
        if(_isLocked)
        {
            yield break;
        }

        _isLocked = true;
        yield return new WaitForSeconds(_lockSafeTime);
        _isLocked = false;
    }
}
