/*
 * Shows a god box line of dialog, with localized text looked up from the data's key and one avatar
 * picked by the flip flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodBoxDialog : MonoBehaviour
{
	#region Fields

	// References
	[SerializeField]
	private Text _dialogText;
	[SerializeField]
	private GameObject _leftAvatar;
	[SerializeField]
	private GameObject _rightAvatar;
	#endregion

	#region Methods

	// Initialize this Dialog
	public void Initialize(GodBoxDataData data)
	{
		_dialogText.text = I2.Loc.ScriptLocalization.Get(data.Godboxtextkey);
		// Flipped data shows only the right avatar; unflipped data shows only the left one.
		_leftAvatar.SetActive(!data.Isflipped);
		_rightAvatar.SetActive(data.Isflipped);
	}
	#endregion
}
