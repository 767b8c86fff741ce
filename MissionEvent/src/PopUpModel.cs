using System;

/// <summary>
/// What a pop-up shows and does: the scene to open, the text keys and the button actions (accept,
/// decline and pass are buttons 0, 1 and 2).
/// </summary>
public class PopUpModel
{
    public PopUpSceneIndex popUpIndex = PopUpSceneIndex.BasePopUp;

    public string titleTextKey = string.Empty;
    public string descriptionTextKey = string.Empty;
    public string buttonAcceptTextKey = string.Empty;
    public string buttonDeniedTextKey = string.Empty;
    public string buttonPassTextKey = string.Empty;

    public Action onAcceptAction;
    public Action onDeclineAction;
    public Action onPassAction;
    public Action onCloseAction;
    public Action onForceCloseAction;
}
