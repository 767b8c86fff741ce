/*
 * A top-bar container button whose click toggles a highlighted animator state. Entering the
 * highlight also deselects the scene's last selected room. Init must run before any click, because
 * it fetches the Animator.
 */
using UnityEngine;
public class HospitalTopBarContainerButtonLogic : MonoBehaviour
{
    private Animator _anim;
    private bool _isPressed = false;
    private HospitalMainViewController _sceneController;

    public void Init(HospitalMainViewController sceneController)
    {        
        _anim = gameObject.GetComponent<Animator>();
        _sceneController = sceneController;
        _anim.SetTrigger("Normal");
    }
    /// <summary>
    /// Clearing the flag here makes the first click after the button is re-enabled highlight it
    /// again. The animator state itself is not reset here.
    /// </summary>
    public void OnDisable()
    {
        _isPressed = false;
    }
    /// <summary>
    /// Activates the onSelection behaviour when clicking on the container.
    /// </summary>
    public void OnButtonClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

        if (!_isPressed)
        {
            _isPressed = true;
            _anim.SetTrigger("Highlighted");
            _sceneController.DeselectLastRoom();
        }
        else
        {
            CancelHighlightedState(true);
        }        
    }

    public void CancelHighlightedState(bool useTransition)
    {
        _isPressed = false;
        if (useTransition)
        {
            _anim.SetTrigger("Normal");
        }
        else
        {
            _anim.SetTrigger("NormalNoTransition");           
        }
    }
}
