/*
 * A top-bar button that plays a click sound and forwards its button type to HospitalTopBarLogic.
 * EDITMODE uses the upgrade sound and every other type uses the standard select sound. It also
 * keeps a pressed flag that drives the Highlighted and Normal animator triggers. Init must run
 * first, because it supplies the controller and the Animator.
 */
using System;
using UnityEngine;

[Serializable]
public class HospitalTopBarButtonLogic : MonoBehaviour
{
    public HospitalTopBarButtons buttonType;
    private HospitalTopBarLogic _controller;
    private Animator _anim;
    private bool _isPressed;
    public void Init(HospitalTopBarLogic controller)
    {
        _controller = controller;
        _anim = gameObject.GetComponent<Animator>();
        _anim.SetTrigger("Normal");
    }

    /// <summary>
    /// Executes the behaviour when clicking a button, by specifying the type of the activated button.
    /// </summary>
    public void OnButtonClick()
    {
        AudioEventsType clickSound = AudioEventsType.ButtonSelectHospital;
        switch(buttonType)
        {
            case HospitalTopBarButtons.EDITMODE:
                clickSound = AudioEventsType.ButtonUpgrade;
                break;
            default:
                clickSound = AudioEventsType.ButtonSelectHospital;
                break;
        }
        Singleton<AudioManager>.Instance.PlaySFX(clickSound);
        _controller.OnButtonClick(buttonType);
    }

    /// <summary>
    /// This toggles the highlight: the first call highlights the button, and the next call returns
    /// it to Normal with a transition.
    /// </summary>
    public void onSelection()
    {
        if (!_isPressed)
        {
            _isPressed = true;
            _anim.SetTrigger("Highlighted");
        }
        else
        {
            CancelHighlightedState(true);
        }
    }

    /// <summary>
    /// useTransition set to false fires NormalNoTransition, so the button snaps straight back
    /// instead of animating.
    /// </summary>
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
};
