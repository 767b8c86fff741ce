/*
 * Shows a connection error pop-up that retries on its own. Init fills the model's text keys,
 * points the accept action at OnReconnect, and starts a countdown that calls OnReconnect when it
 * runs out. Each retry shows the loading overlay, stops the countdown and runs the server
 * connection test. If the server is still offline the countdown restarts; otherwise
 * onReconnectAction runs once and the pop-up closes.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InternetNotDetectedPopUpController : PopUpController
{
	[SerializeField]
	private TimeLabelLogic _reconnectCountdownLabel;

	[SerializeField]
	private Text _reconnectLabel;

	private InternetNotConnectedPopUpModel _popUpModel;

	private const string c_titleTextKey = "General/Connection_Error";

	private const string c_descriptionTextKey = "General/Offer_network_error_desc";

	private const string c_buttonAcceptTextKey = "General/Message_Retry";

	private const string c_buttonDeniedTextKey = "General/Message_Cancel";

	private const string c_reconnectCountdownMessageKey = "General/Retrying_message";

	[SerializeField]
	private float _reconnectTime = 10f;

	protected override void Awake()
	{
		GameLog.Log("Registering popup: " + base.gameObject.name);
		Singleton<PopUpManager>.Instance.SetPopUpController(this, true);
	}

	public override void Init(PopUpModel model)
	{
		// Set on the model before base.Init receives it, so accepting triggers a retry.
		model.onAcceptAction = OnReconnect;
		_popUpModel = (model as InternetNotConnectedPopUpModel);
		// The serialized interval replaces any lapse the caller set, so the default retries every
		// 10 seconds.
		_popUpModel.reconnectLapse = _reconnectTime;
		_popUpModel.titleTextKey = c_titleTextKey;
		_popUpModel.descriptionTextKey = c_descriptionTextKey;
		_popUpModel.buttonAcceptTextKey = c_buttonAcceptTextKey;
		_popUpModel.buttonDeniedTextKey = c_buttonDeniedTextKey;
		_popUpModel.reconnectCountdownMessage = ScriptLocalization.Get(c_reconnectCountdownMessageKey);
		base.Init(_popUpModel);
		_reconnectLabel.text = _popUpModel.reconnectCountdownMessage;
		_reconnectCountdownLabel.Init(DateTime.UtcNow, DateTime.UtcNow.AddSeconds(_popUpModel.reconnectLapse), null, OnReconnect, true);
		Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
	}

	public void OnReconnect()
	{
		StartCoroutine(OnReconnectRoutine());
	}

	public IEnumerator OnReconnectRoutine()
	{
		Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
		_reconnectCountdownLabel.Finish(true);
		yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());
		// Still offline: restart the countdown so another retry fires after the same interval.
		if (Singleton<WebRequestManager>.Instance.ServerIsOffline)
		{
			_reconnectCountdownLabel.Init(DateTime.UtcNow, DateTime.UtcNow.AddSeconds(_popUpModel.reconnectLapse), null, OnReconnect, true);
		}
		else
		{
			if (_popUpModel.onReconnectAction != null)
			{
				_popUpModel.onReconnectAction();
				// Cleared after it runs so a later successful test can't call it again.
				_popUpModel.onReconnectAction = null;
			}
			Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
		}
		Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
	}

	public override void OnAcceptButton()
	{
		if (_onAcceptAction != null)
		{
			_onAcceptAction();
		}
	}
}
