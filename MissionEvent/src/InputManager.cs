/*
 * Each frame Update takes one of two paths. Two or more touches raise only a zoom event. Otherwise
 * the first touch, or the mouse when no finger is down, raises a press on its first frame,
 * pressing while held and a release when let go. _pressed links each release to an earlier press,
 * so DeactivateInput sends the release itself when it cuts a press short.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reads the touch or mouse each frame and raises press, pressing (drag), release and pinch-zoom
/// events while input is active. DeactivateInput stops them and the engine's own clicks on world
/// objects (NativeInputIsActive); with allowMotion the drag and zoom events still flow.
/// </summary>
public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// Pixels of movement before the EventSystem treats a press as a drag. Operations use 2, so
    /// drags start sooner there than with the hospital view's 10.
    /// </summary>
    private const int c_hospitalDragThreshold = 10;
    private const int c_operationsDragThreshold = 2;

    public Action<Vector2> onPressEvent;
    public Action<Vector2> onPressingEvent;
    public Action onReleaseEvent;
    public Action<float, Vector2, Vector2> onZoom;

    private bool _inputActive = true;
    private bool _allowMotion = false;
    private bool _pressed = false;

    public bool NativeInputIsActive { get { return _inputActive; } }

    public bool IsInputActive()
    {
        return _inputActive;
    }

    public void ActivateInput()
    {
        _inputActive = true;
        // Activating again also ends motion-only mode, so every DeactivateInput call that wants
        // motion must pass allowMotion again.
        _allowMotion = false;
    }

    public void DeactivateInput(bool allowMotion = false)
    {
        _inputActive = false;
        _allowMotion = allowMotion;
        if (_pressed)
        {
            _pressed = false;
            if (onReleaseEvent != null)
            {
                onReleaseEvent();
            }
        }
    }

    public void SetDragThresholdForOperations()
    {
        SetDragThreshold(c_operationsDragThreshold);
    }

    public void SetDragThresholdForHospital()
    {
        SetDragThreshold(c_hospitalDragThreshold);
    }

    private void SetDragThreshold(int pixels)
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.pixelDragThreshold = pixels;
        }
    }

    private void Update()
    {
        if (!_inputActive && !_allowMotion)
        {
            return;
        }

        if (Input.touchCount >= 2)
        {
            Touch touchA = Input.GetTouch(0);
            Touch touchB = Input.GetTouch(1);
            // Finger distance a frame ago, with each touch moved back by its deltaPosition.
            // Fingers going from 200 to 180 pixels apart give a zoom delta of +20.
            float previousDistance = ((touchA.position - touchA.deltaPosition) - (touchB.position - touchB.deltaPosition)).magnitude;
            float currentDistance = (touchA.position - touchB.position).magnitude;
            if (onZoom != null)
            {
                onZoom(previousDistance - currentDistance, touchA.position, touchB.position);
            }
            return;
        }

        bool down = Input.touchCount == 1 ? Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0);
        bool held = Input.touchCount == 1 || Input.GetMouseButton(0);
        Vector2 position = Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;

        // In motion-only mode no press can start, so drags arrive with _pressed false and no
        // release ever follows them.
        if (down && _inputActive)
        {
            _pressed = true;
            if (onPressEvent != null)
            {
                onPressEvent(position);
            }
        }
        else if (held && (_pressed || _allowMotion))
        {
            if (onPressingEvent != null)
            {
                onPressingEvent(position);
            }
        }
        else if (!held && _pressed)
        {
            _pressed = false;
            if (onReleaseEvent != null)
            {
                onReleaseEvent();
            }
        }
    }
}
