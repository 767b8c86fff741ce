/*
 * On start, loops a LeanTween alpha tween of the assigned RectTransform toward targetAlpha over
 * alphaTime seconds.
 */
using UnityEngine;

public class TweenAlphaUI : MonoBehaviour {

    public RectTransform RectTransForAlpha;
    public float targetAlpha = 1;
    public float alphaTime = 1;
    public LeanTweenType loopType = LeanTweenType.pingPong;

    void Start() {
		LeanTween.alpha (RectTransForAlpha, targetAlpha, alphaTime).setLoopType(loopType);
    }
}
