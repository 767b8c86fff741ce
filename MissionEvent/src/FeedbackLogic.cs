/*
 * Plays short success and failure feedback overlays on timers. Good feedback shows an animator
 * object for the length of goodAnimClip. It switches to the copy when the main object's animator
 * has already advanced, so overlapping successes can both show. Bad feedback shows its objects for
 * _badAnimLenght seconds, and new requests are ignored while one is running. After
 * ShowEndlessBadFeedback, the routine leaves the bad objects visible instead of hiding them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackLogic : MonoBehaviour
{
    [SerializeField]
    private AnimationClip goodAnimClip;
    [SerializeField]
    private AnimationClip badAnimClip;

    [SerializeField]
    private Animator goodObj;
    [SerializeField]
    private Animator goodObjCopy;
    [SerializeField]
    private GameObject badObj;
    [SerializeField]
    private GameObject badTextureObj;

    /// <summary>
    /// Guards ShowBadFeedback so only one bad routine runs at a time.
    /// </summary>
    private bool _isBadFeedbackRunning = false;
    /// <summary>
    /// Reset only in Awake; once set, bad feedback is never hidden by the routine again.
    /// </summary>
    bool inEndlessBadLoop;

    [SerializeField]
    private float _badAnimLenght = 0.66f;


    void Awake() 
    {
        inEndlessBadLoop = false;
        goodObj.gameObject.SetActive(false);
        badObj.SetActive(false);
        badTextureObj.SetActive(false);
    }

    public void ShowGoodFeedback()
    {
        StartCoroutine(ShowGoodObjRoutine());
    }

    IEnumerator ShowGoodObjRoutine()
    {
        GameObject goodObjFeedbackToUse = null;
        // A normalizedTime above 0 means the main animator has already progressed in its state, so
        // the copy plays instead.
        if (goodObj.GetCurrentAnimatorStateInfo(0).normalizedTime > 0 && goodObjCopy != null)
        {
            goodObjFeedbackToUse = goodObjCopy.gameObject;
        }
        else if (goodObj != null)
        {
            goodObjFeedbackToUse = goodObj.gameObject;
        }

        if (goodObjFeedbackToUse != null)
        {
            goodObjFeedbackToUse.gameObject.SetActive(true);
            yield return new WaitForSeconds(goodAnimClip.length);
            goodObjFeedbackToUse.gameObject.SetActive(false);
        }
    }

    public void ShowEndlessBadFeedback()
    {
        badTextureObj.SetActive(true);
        inEndlessBadLoop = true;
    }

    public void ShowBadFeedback()
    {
        if(!_isBadFeedbackRunning)
        {
            StartCoroutine(ShowBadObjRoutine());
        }

    }

    IEnumerator ShowBadObjRoutine()
    {
        badObj.SetActive(true);
        badTextureObj.SetActive(true);
        _isBadFeedbackRunning = true;
        yield return new WaitForSeconds(_badAnimLenght);
        
        // In the endless state, both bad objects stay active after the timer.
        if(!inEndlessBadLoop)
        {
            badObj.SetActive(false);
            badTextureObj.SetActive(false);
        }

        _isBadFeedbackRunning = false;
    }
}
