/*
 * Plays the tray's enter and exit animations with a sound, tracks how far the tray moves on screen
 * between calls, and raycasts to test whether a screen point is over it. showTray must run before
 * hideTray or deltaScreenPos, because it caches the transform they read.
 */
using UnityEngine;

public class NewTrayController : MonoBehaviour
{
    public Camera trayCamera;
    public Animator trayAnimator;
    public GameObject trayObject;
    private Transform _trayObjectTransform;
    private Vector2 _lastScreenPos;
    public float trayHideTime = 2f;
    private bool _isShowing;

    public void showTray()
    {
        // Repeat calls while showing are ignored, so the trigger and sound fire once.
        if(!_isShowing)
        {
            trayAnimator.SetTrigger("EnterTray");
            _trayObjectTransform = trayObject.transform;
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit);
            _isShowing = true;
        }
    }
    public void hideTray()
    {
        // Sets the baseline for deltaScreenPos at the moment the exit starts.
        _lastScreenPos = trayCamera.WorldToScreenPoint(_trayObjectTransform.position);
        trayAnimator.SetTrigger("ExitTray");
        _isShowing = false;
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.TrayEnterOrExit);
    }
    
    public Vector2 deltaScreenPos()
    {
        Vector2 newPos = trayCamera.WorldToScreenPoint(_trayObjectTransform.position);
        // Screen (100,50) last time and (130,50) now gives (30,0); the baseline then moves to
        // (130,50).
        var retValue = newPos - _lastScreenPos;
        _lastScreenPos = newPos;
        return retValue;
    }
    public bool checkOverTray(Vector2 screenPos)
    {
        RaycastHit hit;
        Ray ray = trayCamera.ScreenPointToRay(screenPos);

        // Only hits within 1000 units on the tray object's own layer count.
        if (Physics.Raycast(ray, out hit, 1000f, 1 << trayObject.layer))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
