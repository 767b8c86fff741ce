using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a static scene animator player.
/// </summary>
public class TutorialAnimationsHandler : MonoBehaviour
{
    /// <summary>
    /// Tutorial animators.
    /// </summary>
    [SerializeField]
    List<Animator> _tutorialAnimators = new List<Animator>();

    int _totalAnimators;

    //Animator triggers
    const string c_triggerNamePlay = "Play";
    const string c_triggerNameStop = "Stop";

    /// <summary>
    /// Init this script with required elements.
    /// </summary>
    public void init(TutorialCommonItemHandler tutorialCommon = null){
        // The common animator is appended last, so it plays on the final page index.
        if(tutorialCommon != null){
            _tutorialAnimators.Add(tutorialCommon.GetAnimator());
        }
        // The count is cached here. Animators added later are ignored, and each init call appends
        // the common animator again.
        _totalAnimators = _tutorialAnimators.Count;
    }

    /// <summary>
    /// The page index maps to the animator index. Every other animator gets Stop, and an
    /// out-of-range page stops them all.
    /// </summary>
    public void OnPageChange(int page){
        for(int i = 0; i < _totalAnimators; i++){
            if(i == page){
                _tutorialAnimators[i].SetTrigger(c_triggerNamePlay);
            }else{
                _tutorialAnimators[i].SetTrigger(c_triggerNameStop);
            }
        }
    }
}
