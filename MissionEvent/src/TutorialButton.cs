/*
 * A button that shows itself only when the tutorial manager enables tutorial display, and asks the
 * manager for its configured tutorial or for the latest requested one.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour
{
    public TutorialId TutorialID;

    public void Start()
    {
        this.gameObject.SetActive(Singleton<TutorialManager>.Instance.EnableDisplayTutorial);
    }

    public void OnTutorialRequest()
    {
        Singleton<TutorialManager>.Instance.DisplayTutorial(TutorialID);
    }

    public void OnLatestTutorialRequest()
    {
        Singleton<TutorialManager>.Instance.RequestLatestRequestedTutorial();
    }
}
