/*
 * Plays a click sound chosen by this button's type, then passes the type to the group menu that
 * does the real work. Init must run before any click, because the click handler calls the stored
 * controller.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DepartmentGroupMenuButtonLogic : MonoBehaviour
{
    public DepartmentGroupMenuButtons buttonType;
    public List<DepartmentState> statesToShowButton;
    private DepartmentGroupMenuLogic _controller;

    public void Init(DepartmentGroupMenuLogic controller)
    {
        _controller = controller;
    }

    public void OnButtonClick()
    {
        switch (buttonType)
        {
            case DepartmentGroupMenuButtons.INFO:
            case DepartmentGroupMenuButtons.FINISH:
            case DepartmentGroupMenuButtons.UPGRADE:
            case DepartmentGroupMenuButtons.BEDS:
            case DepartmentGroupMenuButtons.DISCHARGE:
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonUpgrade);
                break;
            // CANCEL and any type not listed above get the hospital-select sound. The five types
            // listed above share the upgrade sound.
            case DepartmentGroupMenuButtons.CANCEL: default:
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
                break;
        }

        _controller.OnButtonClick(buttonType);
    }
}
