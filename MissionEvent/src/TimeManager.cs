/*
 * Keeps the game clock and watches the server link in the background. setTimeFromServer ties a
 * server instant to Unity's realtime counter, and each CurrentTime read adds the seconds passed
 * since then. startUpdate starts one endless loop: each lap waits, tests the connection, and while
 * the server stays offline it shows a retry pop-up, waits for the player to accept, then tests
 * again.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game clock. CurrentTime is the server's UTC time from the last sync moved on by the real time
/// passed since, or the device's UTC time before any sync. After startUpdate it tests the connection
/// every few minutes while CanCheckConnection is set, and asks the player to retry while offline.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
    /// <summary>
    /// Seconds between checks; a lap skipped while checks are off still waits the full lapse before
    /// looking again.
    /// </summary>
    private const float c_connectionCheckLapse = 120f;

    private const string c_retryAcceptText = "General/Message_Retry";
    private const string c_retryWarningText = "General/Message_Warning";
    private const string c_retryTitleText = "General/Connection_Error";
    private const string c_retryDescriptionText = "General/Connection_Error_Desc";

    private bool _hasServerTime;
    private DateTime _serverTimeAtSync;
    private float _realtimeAtSync;
    private bool _canCheckConnection = true;
    private bool _updateStarted;

    public event Action onConnectionErrorMessageShown;

    public string RetryAcceptText { get { return c_retryAcceptText; } }
    public string RetryWarningText { get { return c_retryWarningText; } }
    public string RetryTitleText { get { return c_retryTitleText; } }
    public string RetryDescriptionText { get { return c_retryDescriptionText; } }

    public bool CanCheckConnection
    {
        get { return _canCheckConnection; }
        set { _canCheckConnection = value; }
    }

    public DateTime CurrentTime
    {
        get
        {
            if (!_hasServerTime)
            {
                return DateTime.UtcNow;
            }
            // realtimeSinceStartup ignores timeScale, so pausing the game does not stop this
            // clock. Example: synced at 12:00:00 with realtime 50.0, a read at realtime 80.5 gives
            // 12:00:30.5.
            return _serverTimeAtSync.AddSeconds(Time.realtimeSinceStartup - _realtimeAtSync);
        }
    }

    public void setTimeFromServer(DateTime serverTime)
    {
        _serverTimeAtSync = serverTime;
        _realtimeAtSync = Time.realtimeSinceStartup;
        _hasServerTime = true;
    }

    public void startUpdate()
    {
        // Later calls return here, so there is never a second loop.
        if (_updateStarted)
        {
            return;
        }
        _updateStarted = true;
        StartCoroutine(ConnectionCheckRoutine());
    }

    private IEnumerator ConnectionCheckRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(c_connectionCheckLapse);
            // The flag is read only after the wait, so turning it off skips just the laps that end
            // while it is off.
            if (!_canCheckConnection)
            {
                continue;
            }

            yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());
            // This loop ends only when a test finds the server online; each failed test shows the
            // pop-up again.
            while (Singleton<WebRequestManager>.Instance.ServerIsOffline)
            {
                // The accept action sets this captured flag, which releases the wait below on a
                // later frame.
                bool retry = false;
                SmallPopUpNotCloseModel model = new SmallPopUpNotCloseModel();
                model.buttonAcceptTextKey = c_retryAcceptText;
                model.titleTextKey = c_retryWarningText;
                model.secondaryTitleKey = c_retryTitleText;
                model.descriptionTextKey = c_retryDescriptionText;
                model.onAcceptAction = () =>
                {
                    retry = true;
                    Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
                };
                Singleton<PopUpManager>.Instance.ShowPopUp(model);
                if (onConnectionErrorMessageShown != null)
                {
                    onConnectionErrorMessageShown();
                }

                while (!retry)
                {
                    yield return null;
                }
                yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());
            }
        }
    }
}
