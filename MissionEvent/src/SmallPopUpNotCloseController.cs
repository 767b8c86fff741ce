/*
 * A small pop-up that cannot be dismissed by a back transition or an outside tap. Accept only runs
 * the model's action.
 */
using UnityEngine;

public class SmallPopUpNotCloseController : SmallPopUpController
{
    private SmallPopUpNotCloseModel _popUpModel = null;

    public override void Init(PopUpModel model)
    {
        // Set before base.Init so the flag is already in place during initialization.
        _canCloseFromBackTransition = false;
        base.Init(model);
    }

    public override void OnAcceptButton()
    {
        if(_onAcceptAction!=null)
        _onAcceptAction();
    }

    public override void OnOutsideTap()
    {
    }
}
