/*
 * Drives the narrative dialog panel. It shows the loading screen from Init until LoadingScreenOff,
 * writes localized dialog text with a typing animation, and shows the next or call-to-action
 * button when the controller says so. While the text animation runs, a button press completes the
 * text instead of acting, so a line tapped early needs a second press to advance.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class NarrativeUiLogic : MonoBehaviour
{
	[SerializeField]
	private GameObject _dialogContentObj;
	[SerializeField]
	private Text _dialogLabelText;
	/// <summary>
	/// Full parsed text of the current line, used to finish the typing animation at once on a skip.
	/// </summary>
	private string _latestLabelContent;
	[SerializeField]
	private Text _characterNameText;
	[SerializeField]
	private GameObject _nextDialogButton;
	[SerializeField]
	private GameObject _callToActionButton;
	[SerializeField]
	private Image _callToActionImage;
	[SerializeField]
	private GameObject _loadingObject;
	[SerializeField]
	private GameObject _fadeInObject;
	[SerializeField]
	[Tooltip("Image order as CallToActionType enum.")]
	private MissionCallToActionSpriteConfig _callToActionImageGroup;
	private MissionNarrrativeSceneController _sceneController;

	[SerializeField]
	private ButtonGodBoxController _godBoxButton;

	[SerializeField]
	private float _animatedTextDuration = 1f;
    #region unity logic

    void Awake()
	{
		// The dialog stays hidden until LoadingScreenOff.
		_dialogContentObj.SetActive(false);
	}

	#endregion


	#region public logic

	/// <summary>
	/// Must run before any other call, since the handlers forward to the stored controller.
	/// </summary>
	public void Init(MissionNarrrativeSceneController controller)
	{
		_sceneController = controller;
		_nextDialogButton.SetActive(false);
		_callToActionButton.SetActive(false);
		_loadingObject.SetActive(true);	// Show the loading screen until all the screens are loaded
	}

	public void LoadingScreenOff()
	{
		_dialogContentObj.SetActive(true);
		_fadeInObject.SetActive(true);
		_loadingObject.SetActive(false);
	}

    public void ChangeDialogText(string key, string characterNameKey)
	{
		// An empty key is logged and the previous text stays on screen.
		if (string.IsNullOrEmpty(key))
		{
			GameLog.LogError("Invalid key for narrative!!");
			return;
		}
		// Localized first, then player and hospital name placeholders are filled; the character
		// name is only localized.
		string label = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(key));

		Singleton<CustomTweenerManager>.Instance.ExecuteTextAnimation(_dialogLabelText, label, _animatedTextDuration);

		_latestLabelContent = Constants.ParsePlayerAndHospitalName(ScriptLocalization.Get(key));
		_characterNameText.text = ScriptLocalization.Get(characterNameKey);
	}

	public void SetNextDialogActivation(bool active)
	{
		_nextDialogButton.SetActive(active);
	}

	/// <summary>
	/// Only turns the call-to-action button on; the controller turns the next button off in a
	/// separate call.
	/// </summary>
	public void SetCallToActionButtonActivation(CallToActionType type)
	{
		_callToActionImage.sprite = _callToActionImageGroup.GetSprite(type);
		_callToActionButton.SetActive(true);
	}

	public void OnRequestTextSkip()
	{
		Singleton<CustomTweenerManager>.Instance.ExecuteTextSkip(_dialogLabelText, _latestLabelContent);
	}


	/// <summary>
	/// Advances only when no text animation is running on the label; otherwise completes the
	/// current line.
	/// </summary>
	public void OnNextNarrativeButton()
	{
		if (!Singleton<CustomTweenerManager>.Instance.HasAnimationInExecution(_dialogLabelText))
		{
			_sceneController.NextNarrativeLogic();
		}
		else
		{
			Singleton<CustomTweenerManager>.Instance.ExecuteTextSkip(_dialogLabelText, _latestLabelContent);
		}
	}

	public void OnCallToActionButton()
	{
		if (!Singleton<CustomTweenerManager>.Instance.HasAnimationInExecution(_dialogLabelText))
		{
			// After the controller's call-to-action handling, a UI analytics event is sent and the
			// god box is requested for the mission.
			_sceneController.CallToActionLogic();
			Singleton<AnalyticsManager>.Instance.UiElement("MENU_001");
			_godBoxButton.RequestGodBoxDisplay(_sceneController.NarrativeModel.missionId);
		}
		else
		{
			Singleton<CustomTweenerManager>.Instance.ExecuteTextSkip(_dialogLabelText, _latestLabelContent);
		}
	}

	#endregion

}
