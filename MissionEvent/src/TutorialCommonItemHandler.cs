/*
 * Spawns a tutorial prefab under a slot container and keeps its Animator for callers to fetch.
 */
using UnityEngine;




public class TutorialCommonItemHandler : MonoBehaviour {

    [SerializeField]
	private Transform _tutorialSlotsContainer;

    [SerializeField]
	private Object _tutorialCommonObject;

    private Animator _tutorialAnimator;


    public void init() {
        GameObject t_tutorialObject = Instantiate(_tutorialCommonObject) as GameObject;
        // Passing false keeps the prefab's local position, rotation and scale under the new
        // parent.
        t_tutorialObject.transform.SetParent(_tutorialSlotsContainer, false);
        _tutorialAnimator = t_tutorialObject.GetComponent<Animator>();
    }

    /// <summary>
    /// Returns null until init has run.
    /// </summary>
    public Animator GetAnimator()
    {
        return _tutorialAnimator;
    }
}
