/*
 * Shows or hides a build-confirmation panel for a department container; accepting builds the
 * selected room and cancelling does not, and both close the panel, play a sound and log an
 * analytics event.
 */
using UnityEngine;

public class DepartmentConstructionSelection : MonoBehaviour
{

	[SerializeField] GameObject ConstructionConfirmation;

	private DepartmentContainerLogic _container;

	public void Init(DepartmentContainerLogic container)
	{
		this._container = container;
		ToggleConfirmationButtons(false);
	}

	public void ToggleConfirmationButtons(bool enable)
	{
		ConstructionConfirmation.SetActive (enable);

		if(!enable)
		{
			_container.DeselectRoom();
		}
	}

	public void OnAccept()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		// Must run before the hide below, because hiding the panel deselects the room.
		_container.SelectAndBuildRoom();
		ToggleConfirmationButtons(false);
		Singleton<AnalyticsManager>.Instance.UiElement("STDP_004");
	}

	public void OnCancel()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);

		ToggleConfirmationButtons(false);
		Singleton<AnalyticsManager>.Instance.UiElement("STDP_003");
	}
}
