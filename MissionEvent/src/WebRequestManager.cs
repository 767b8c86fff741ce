using System;
using System.Collections;
using SelriNex.Unity;
using SelriNex.Unity.Base;
using SelriNex.Unity.Base.SDK;
using UnityEngine;

/// <summary>
/// Gets server time from the Spil SDK in connectionTest and advances it locally each frame.
/// </summary>
public class WebRequestManager : Singleton<WebRequestManager>
{
	public DateTime _baseTime;
	private bool _serverTimeRequestFailed = false;

	[SerializeField]
	private float _pingLapseInSeconds = 120f;

	[SerializeField]
	private float _connectionErrorRetrySecs = 5f;

	[SerializeField]
	private float _pingErrorTime = 4f;

	// True if the server is unreachable; false otherwise
	private bool _serverIsOffline = true;

	// Server time in UNIX milliseconds. Refreshed after ping.
	private long _serverTime = -1;
	// Sub-millisecond part of the locally advanced server time, carried between frames.
	private double _serverTimeFraction = 0.0;
	private const string c_invalidErrorGenericTitle = "General/Message_Warning";
	private const string c_invalidDmVersionTitle = "General/Invalid_Dm_Version_Title";
	private const string c_invalidDmVersionDesc = "General/Invalid_Dm_Version_Desc";
	private const string c_messageConfirm = "General/Message_Confirm";
	private const string c_errorPopUpTitle = "General/Message_Warning";
	private const string c_errorPopUpSubtitle = "Store/IAP_Error_PopUp_Title";
	private const string c_errorOtherRestartKey = "Store/IAP_Error_Other_Restart";
	private const string c_errorPopUpAcceptButton = "General/Message_Confirm";
	private int _maxRetryAttemps = 3;
	private bool _waitingForServerTimeRequest;
	private long _spilSDKServerTime = -1;

	#region MBhs

	public float ConnectionErrorRetrySecs
	{
		get
		{
			return _connectionErrorRetrySecs;
		}
	}

	public float PingErrorTime
	{
		get
		{
			return _pingErrorTime;
		}
	}

	public bool ServerIsOffline
	{
		get
		{
			return _serverIsOffline;
		}
	}

	public long ServerTime
	{
		get
		{
			return _serverTime;
		}
	}

	public int MaxRetryAttemps
	{
		get
		{
			return _maxRetryAttemps;
		}
	}

	#endregion

	#region Unity Overrides

	private void Awake()
	{
		// Unix epoch in UTC, since server times are milliseconds from it. Example: 86,400,000 ms
		// gives 1970-01-02 00:00:00.
		_baseTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);

		// Clear existing subscriptions
		// Sometimes Awake is called multiple times, this avoids double subscription
		Spil.Instance.OnServerTimeRequestSuccess -= onServerTimeRequestSuccess;
		Spil.Instance.OnServerTimeRequestSuccess += onServerTimeRequestSuccess;
		
		Spil.Instance.OnServerTimeRequestFailed -= onServerTimeRequestFailed;
		Spil.Instance.OnServerTimeRequestFailed += onServerTimeRequestFailed;
	}

	#endregion

	#region External

	public string ServerTimeStamp()
	{
		// Before the first sync _serverTime is -1, which formats as "1969-12-31_23-59-59".
		return _baseTime.AddMilliseconds(_serverTime).ToString("yyyy-MM-dd_HH-mm-ss");
	}

	#endregion

	#region Internal

	private void onServerTimeRequestSuccess(long time)
	{
		GameLog.Log("[WebRequestManager] Server time is: " + time);

		// Get the server time returned by SDK, if not, the destkop offset wont be updated
		_spilSDKServerTime = time;
		_serverTimeRequestFailed = false;
		_waitingForServerTimeRequest = false;
	}

	private void onServerTimeRequestFailed(SpilErrorMessage errorMessage)
	{
		GameLog.LogError("[WebRequestManager] Server failed to retrieve with error: " + errorMessage.message);
		_serverTimeRequestFailed = true;
		_waitingForServerTimeRequest = false;
	}

	/// <summary>
	/// Coroutine. It leaves _serverIsOffline true when the device is unreachable, the request
	/// fails, or no answer arrives within _pingErrorTime seconds.
	/// </summary>
	public IEnumerator connectionTest()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// No internet connection on device
			_serverIsOffline = true;
			yield break; 
		}

		_waitingForServerTimeRequest = true;

		// Setting this before requesting the server time in order to avoid missing the event
		// and having the waiting forever.
		Spil.Instance.RequestServerTime();

		float currentPingTime = 0;
		while(_waitingForServerTimeRequest)
		{
			// Unscaled time, so a timeScale of 0 cannot stall the timeout. With the default 4 s it
			// lasts about 240 frames at 60 fps.
			currentPingTime += Time.unscaledDeltaTime;
			if (Application.internetReachability == NetworkReachability.NotReachable || currentPingTime > _pingErrorTime)
			{
				_serverIsOffline = true;
				_waitingForServerTimeRequest = false;
				yield break;
			}
			yield return null;
		}

		// Only a successful reply applies the time and notifies TimeManager. A reply arriving
		// after the timeout is stored but not applied until the next test.
		if (_serverTimeRequestFailed)
		{
			_serverIsOffline = true;
		}
		else
		{
			SetServerTime(_spilSDKServerTime);
			_serverIsOffline = false;
			GameLog.Log("Server connection OK");
		}
	}

	/// <summary>
	/// TimeManager receives a UTC DateTime built from the epoch.
	/// </summary>
	private void SetServerTime(long time)
	{
		// Set the server time property
		_serverTime = time;
		// And notify any listeners that a fresh server time is available

		Singleton<TimeManager>.Instance.setTimeFromServer(_baseTime.AddMilliseconds(_serverTime));
	}

	private void ShowResponseErrorPopUp()
	{
		// This can happen if there is timeout, or a server error, but it wont happen on editor, if the response is not valid
		SmallPopUpModel popUp = new SmallPopUpModel { popUpIndex = PopUpSceneIndex.BaseSmallPopUp,
			titleTextKey = c_errorPopUpTitle,
			secondaryTitleKey = c_errorPopUpSubtitle,
			descriptionTextKey = c_errorOtherRestartKey,
			onAcceptAction = Application.Quit,
			onForceCloseAction = Application.Quit,
			buttonAcceptTextKey = c_errorPopUpAcceptButton };
		Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
		Singleton<PopUpManager>.Instance.ShowPopUp(popUp);
	}

	#endregion

	#region Messages

	private void Update()
	{
		// Stays at -1 until the first successful sync. It then advances by unscaled frame time,
		// for example about 16 ms per frame at 60 fps.
		if (_serverTime > 0)
		{
			// approximate server time
			_serverTimeFraction += Time.unscaledDeltaTime * 1000.0;
			long wholeMs = (long)_serverTimeFraction;
			_serverTime += wholeMs;
			_serverTimeFraction -= wholeMs;
		}
	}
	#endregion
}
