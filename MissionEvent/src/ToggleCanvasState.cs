/*
 * Flips a CanvasGroup's alpha between 1 and 0, either instantly or through a LeanTween fade.
 */
using UnityEngine;

public class ToggleCanvasState : MonoBehaviour {

    [SerializeField]
    private CanvasGroup _container;

    [SerializeField]
    [Tooltip("0 means instant show/hide")]
    private float _animTime;

    [SerializeField]
    private LeanTweenType tweenType;

    public void ToggleState() {
        // Only an alpha of exactly 1 counts as shown, so a mid-fade value such as 0.5 targets 1.
        float tempAlpha = _container.alpha == 1.0f ? 0 : 1;
        if (_animTime == 0) {
            _container.alpha = tempAlpha;
        } else {
            LeanTween.alphaCanvas(_container, tempAlpha, _animTime).setEase(tweenType);
        }
    }
}
