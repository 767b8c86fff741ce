/*
 * Sits on a branch animator state and tells the enclosing ResearchTreeItem to unlock the child on
 * the configured branch. This happens once per visit, when normalized time passes 0.9, or on exit
 * if that point was never reached. The item is found once from the animator's parents and then
 * cached.
 */
using UnityEngine;

public class ResearchTreeNodeConnectionStateHandler : StateMachineBehaviour
{
    [SerializeField]
    private NodeBranchConfiguration _branchConnection;
    private ResearchTreeItem _treeItem;
    /// <summary>
    /// Reset on every state entry, so each visit fires the callback exactly once.
    /// </summary>
    private bool _eventCalled;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _eventCalled = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.normalizedTime > 0.9f && !_eventCalled)
        {
            OnStateAnimationEnd(animator, stateInfo);
            _eventCalled = true;
        }
    }

    void OnStateAnimationEnd(Animator animator, AnimatorStateInfo stateInfo)
    {
        if(_treeItem == null)
        {
            _treeItem = animator.GetComponentInParent<ResearchTreeItem>();
        }   

        if (_treeItem!= null)
        {
            _treeItem.TriggerUnlockAnimationForChildUsingConnection(_branchConnection);
        }
    }

    /// <summary>
    /// Covers visits that leave the state before reaching 0.9 normalized time.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!_eventCalled)
        {
            OnStateAnimationEnd(animator, stateInfo);
            _eventCalled = true;
        }
    }
}
