/*
 * Shows and hides the pause menu and handles its buttons and audio toggles. Init hides the menu,
 * stores the scene controller, syncs the music and sfx toggles with the saved profile, asks each
 * FTUE element to deactivate itself, shows the tutorial button only when tutorials may be
 * displayed, and hides the debug button. Resume closes the menu and resumes the operation, exit
 * asks the controller to leave, and each action plays a click sound and logs an analytics id.
 */
using UnityEngine;
using UnityEngine.UI;


public class PauseScreenLogic : MonoBehaviour
{
	[SerializeField] private GameObject pauseObj;
	[SerializeField] private Button tutorialButton;
	[SerializeField] private Canvas pauseCanvas;
	[SerializeField] private Toggle ToggleMusic;
	[SerializeField] private Toggle ToggleSfx;
    [SerializeField] private GameObject DebugButton;


    [Header("FTUE Management")]
	[SerializeField] ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;


	private BriefSceneController _sceneController;
	private bool _isInitialized;

	public void Init(BriefSceneController sc)
	{

		// Hides both the menu object and its canvas.
		ToggleMenu(false);
        _sceneController = sc;
		InitializeButtons();

		for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }

		if (tutorialButton != null)
        {
			tutorialButton.gameObject.SetActive(Singleton<TutorialManager>.Instance.EnableDisplayTutorial);
        }

        DebugButton.SetActive(false);

		// Set last, so the toggle handlers only act after the toggles have been synced.
		_isInitialized = true;

    }

	private void InitializeButtons()
	{
        // _isInitialized is still false here, so if setting isOn triggers OnToggleMusic or
        // OnToggleSfx, they return without toggling audio.
        ToggleMusic.isOn = Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled;
        ToggleSfx.isOn = Singleton<ProfileManager>.Instance.LocalProfileData.IsSfxEnabled;
    }

	public void OnResumeButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
		ToggleMenu(false);
		_sceneController.resumeOperation();
        Singleton<AnalyticsManager>.Instance.UiElement("PAUS_001");
    }

    public void OnExitButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        _sceneController.OnTryToExitOperation();
        Singleton<AnalyticsManager>.Instance.UiElement("PAUS_002");
    }

	/// <summary>
	/// The object and the canvas are always switched together.
	/// </summary>
	public void ToggleMenu(bool enable)
    {
        pauseObj.SetActive(enable);
        pauseCanvas.enabled = enable;
    }

	public void OnToggleMusic()
	{
		if (!_isInitialized)
			return;
		Singleton<AudioManager>.Instance.ToggleMusic();
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        Singleton<AnalyticsManager>.Instance.UiElement("PAUS_004");
    }

	public void OnToggleSfx()
	{
		if (!_isInitialized)
			return;
		Singleton<AudioManager>.Instance.ToggleSfx();
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        Singleton<AnalyticsManager>.Instance.UiElement("PAUS_003");
    }

    public void onDebugWinOpButton()
    {
    }
}
