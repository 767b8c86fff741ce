/*
 * Runs a first-time hospital intro as a coroutine: input goes off, the camera joins an animated
 * pivot and a localized message shows without its button. After _ftueAnimationLenght seconds the
 * button appears, and the coroutine waits for OnContinueFTUE before restoring input and hiding the
 * message.
 */
using UnityEngine;
using System.Collections;

public class FTUEHospitalLogic : MonoBehaviour {

	[SerializeField] private Transform _ftueCameraPivot;
	[SerializeField] private Animator _ftueCameraAnimator;

	[SerializeField] private Vector3 _ftueCameraInitialPos;

	[SerializeField] private float _ftueAnimationLenght;

	[SerializeField] private GameObject _ftueMessageGroup;
	[SerializeField] private GameObject _ftueMessageButton;
	[SerializeField] private UnityEngine.UI.Text _ftueMessageText;

	private bool _isRunning = false;

	public IEnumerator Run(Camera camera) {
		// DEACTIVATE INPUT
		InputManager.Instance.DeactivateInput(true);

		// INIT CAMERA
		_ftueMessageText.text = I2.Loc.ScriptLocalization.Get("HospitalInfo/FTUE_Init_Message");
		camera.transform.SetParent(_ftueCameraPivot);
		camera.transform.localPosition = _ftueCameraInitialPos;

		_ftueMessageGroup.SetActive(true);
		_ftueMessageButton.SetActive(false);

		_isRunning = true;

		_ftueCameraAnimator.enabled = true;

		float timer = 0f;

		while (timer < _ftueAnimationLenght) {
			// Resetting each frame keeps the camera on the animated pivot; with a length of zero
			// or less the loop never runs and the camera keeps _ftueCameraInitialPos.
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.identity;
			timer += Time.deltaTime;
			yield return null;
		}

		_ftueCameraAnimator.enabled = false;

		_ftueMessageButton.SetActive(true);

		// Wait to FTUE Continue Event
		while (_isRunning) {
			yield return null;
		}

		InputManager.Instance.ActivateInput();

		_ftueMessageGroup.SetActive(false);
	}

	public void OnContinueFTUE() {
		AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		// Ends the wait loop in Run on its next frame.
		_isRunning = false;
		AudioManager.Instance.StopMusicForNarrative();
	}
		
}
