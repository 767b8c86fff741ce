/*
 * Pop-up data for a retry loop: a reconnection callback, the interval in seconds, and countdown
 * text.
 */
using System;

public class InternetNotConnectedPopUpModel : PopUpModel
{
	public Action onReconnectAction;

	public float reconnectLapse = 5f;

	public string reconnectCountdownMessage = string.Empty;
}
