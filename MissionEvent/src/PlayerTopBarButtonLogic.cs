/*
 * Plays a button sound and forwards this top-bar button's click, with its configured type, to the
 * controller given in Init; it also toggles whether the button accepts input.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTopBarButtonLogic : MonoBehaviour
{
    public PlayerTopBarButtons buttonType;
    PlayerTopBarLogic _controller;

    [SerializeField]
    Button _button;

    public void Init(PlayerTopBarLogic controller)
    {
        _controller = controller;
    }

    public void OnButtonClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        _controller.OnButtonClick(buttonType);
    }

    public void ToggleButton(bool toggle)
    {
        if(_button != null)
        {
            _button.interactable = toggle;
        }
    }


}
