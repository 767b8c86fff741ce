using UnityEngine;

public class PopUpNotCloseController : PopUpController
{

	public PopUpNotCloseController()
    {
    }

    public override void Init(PopUpModel model)
    {
        // Set before base.Init so the back transition cannot close this popup.
        _canCloseFromBackTransition = false;
        base.Init(model);
    }

    /// <summary>
    /// Overrride of the accept button, this popup doesn't allow to close with the accept button
    /// </summary>
    public override void OnAcceptButton()
    {
        // Without an accept action the button does nothing, so the popup stays open.
        if (_onAcceptAction != null)
        {
            _onAcceptAction();
        }
        //else we do nothing, we cannot close this popup
    }

    /// <summary>
    /// Overrride of the outside tap, this popup is not closable by tapping outside
    /// </summary>
    public override void OnOutsideTap()
    {
        //Do nothing
    }

}
