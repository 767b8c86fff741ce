/*
 * On start, loops a LeanTween rotation of this object to rotateTo over rotationTime seconds.
 */
using UnityEngine;

public class TweenRotation : MonoBehaviour {

    public Vector3 rotateTo;
    public float rotationTime = 1;
    public LeanTweenType loopType = LeanTweenType.pingPong;

	void Start () {
		LeanTween.rotate (gameObject, rotateTo, rotationTime).setLoopType(loopType);
	}
}
