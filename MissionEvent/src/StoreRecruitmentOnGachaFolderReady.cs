/*
 * When the folder animation state exits, tells the recruitment scene on screen to start every
 * card's animation.
 */
using UnityEngine;

public class StoreRecruitmentOnGachaFolderReady : StateMachineBehaviour 
{
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		StoreRecruitmentController lastController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as StoreRecruitmentController;
		lastController.OnFolderAnimationReady();
	}
}
