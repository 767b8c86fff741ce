/*
 * Links each department on a floor back to the floor, asks for seasonal decorations at an anchor,
 * and plays a short completion animation when a floor is built.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class HospitalFloor : MonoBehaviour
{
	[SerializeField] private Animator _floorAnimator;
	[SerializeField] private List<DepartmentContainerLogic> _deparments = new List<DepartmentContainerLogic>();
	[SerializeField] Transform _anchorForSeasonalDecorations;

	public List<DepartmentContainerLogic> Departments
	{
		get { return _deparments; }
	}

	public void Init()
	{
		foreach (DepartmentContainerLogic department in _deparments)
		{
			// Gives each department a back-reference to the floor that holds it.
			department.HospitalFloorContainer = this;
		}

		Singleton<SeasonalDecorationsManager>.Instance.checkForHospitalTileDecorations(_anchorForSeasonalDecorations);
	}

	public void PlayCompletedConstructionFloorVFX()
	{
		// Without an animator the effect is skipped; calling the routine directly has no such
		// check.
		if (null != _floorAnimator)
		{
			StartCoroutine(PlayCompletedConstructionFloorVFXRoutine());
		}
	}

	public IEnumerator PlayCompletedConstructionFloorVFXRoutine()
	{
		// The animator object is shown only for the 1.5-second effect, then hidden again.
		_floorAnimator.gameObject.SetActive(true);
		_floorAnimator.SetTrigger("FloorCompleted");
		yield return new WaitForSeconds(1.5f);

		_floorAnimator.gameObject.SetActive(false);
	}
}
