using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that takes one click per frame across all such buttons, and none while more than one
/// finger is down, so a multi-finger tap cannot press two buttons at once.
/// </summary>
public class SingleTouchButton : Button
{
    private static int _lastClickFrame = -1;

    public override void OnPointerClick(PointerEventData data)
    {
        if (Input.touchCount > 1 || _lastClickFrame == Time.frameCount)
        {
            return;
        }
        _lastClickFrame = Time.frameCount;
        base.OnPointerClick(data);
    }
}
