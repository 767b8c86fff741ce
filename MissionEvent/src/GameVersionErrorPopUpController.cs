/*
 * A pop-up that ignores outside taps and, on accept, runs the accept action, or else the close
 * action, without asking the pop-up manager to close it.
 */
using UnityEngine;

public class GameVersionErrorPopUpController : SmallPopUpController
{
	public override void OnOutsideTap()
	{
	}

	public override void OnAcceptButton()
	{
		if (_onAcceptAction != null)
		{
			_onAcceptAction();
		}
		else if (_onCloseAction != null)
		{
			_onCloseAction();
		}
	}
}
