/*
 * Animator state behaviour that deactivates the animator's GameObject as soon as its state is
 * entered.
 */
using UnityEngine;

public class StaffRewardAnimBehavior : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.gameObject.SetActive(false);
	}

}
