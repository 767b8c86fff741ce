/*
 * Entering the animator state forwards to the IntroSceneController on the same GameObject.
 */
using UnityEngine;

public class IntroLogosBehaviour : StateMachineBehaviour
{

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<IntroSceneController>().OnLogosAnimationEnd();
    }

}
