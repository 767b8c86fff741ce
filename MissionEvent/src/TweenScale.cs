/*
 * On start, loops a LeanTween scale of this object to scaleTo over scaleTime seconds.
 */
using UnityEngine;

public class TweenScale : MonoBehaviour
{
    public Vector3 scaleTo;
    public float scaleTime = 1;
    public LeanTweenType loopType = LeanTweenType.pingPong;

	void Start () 
	{
		LeanTween.scale (gameObject, scaleTo, scaleTime).setLoopType(loopType);
	}
}
