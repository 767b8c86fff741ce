/*
 * One surgery entry in the surgery menu. Init links it to its SurgeryMenuLogic and hides the
 * new-surgery badge, and a click reports buttonType back to that menu.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SurgeryButtonLogic : MonoBehaviour
{
	public OperationTypes buttonType;
	public Button button;
	public GameObject newSurgeryIcon;
	public GameObject lockedIcon;
	
	private SurgeryMenuLogic _controller;

	public void Init(SurgeryMenuLogic controller)
	{
		_controller = controller;
		ToggleNewSurgeryIcon(false);
	}

	public void OnButtonClick()
	{
		_controller.OnButtonClick(buttonType);
	}

	public void ToggleNewSurgeryIcon(bool enable)
	{
		newSurgeryIcon.SetActive(enable);
	}

	public void ToggleLockedState(bool enable)
	{
		lockedIcon.SetActive(enable);
		// Locking disables the Button component itself, not its interactable flag.
		button.enabled = !enable;
	}
}
