/*
 * Reports each card flip to the recruitment scene on screen, passing the flipping card's animator
 * object when that animator state is entered.
 */
using UnityEngine;

public class StoreRecruitmentCardFlip : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var lastController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as StoreRecruitmentController;
		if(lastController != null) lastController.OnCardFlipReady(animator.gameObject);
	}
}
