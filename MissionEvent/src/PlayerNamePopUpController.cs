/*
 * Asks the player for a name. Init fills the input with the localized default, and every edit
 * strips all but word characters and spaces, enabling accept only for names of at least
 * RequiredPlayerNameLength that don't end in a space. Accept stores the name, reports it to
 * analytics only when it differs from the saved one, reports the tutorial step with the time since
 * Init, runs the accept or close action and closes.
 */
using I2.Loc;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class PlayerNamePopUpController : PopUpController
{
	public InputField PlayerNameInput;

	public Text PlaceholderName;

	public int RequiredPlayerNameLength = 1;

	private PlayerNamePopUpModel _smallPopUpModel;

	private Button _acceptButton;

	private DateTime _tutorialStepStartTime = DateTime.MinValue;

	public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		_smallPopUpModel = (model as PlayerNamePopUpModel);
		_acceptButton = _buttonObjects[0].GetComponent<Button>();
		_titleText.text = ScriptLocalization.Get(_smallPopUpModel.titleTextKey);
		PlaceholderName.text = ScriptLocalization.Get(_smallPopUpModel.DefaultPlayerName);
		PlayerNameInput.text = ScriptLocalization.Get(_smallPopUpModel.DefaultPlayerName);
		_buttonTextLabels[0].text = ScriptLocalization.Get(model.buttonAcceptTextKey);
		_onAcceptAction = model.onAcceptAction;
		// Filters and validates the default so the accept button opens in the right state.
		OnPlayerNameChange(PlayerNameInput.text);
		if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
		{
			_tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
		}
	}

	public void OnPlayerNameChange(string modifiedName)
	{
		string sanitizedName = Regex.Replace(modifiedName, "[^\\w ]", string.Empty);
		PlayerNameInput.text = sanitizedName;
		// E.g. "Dr. Lee " becomes "Dr Lee " and stays disabled because of the trailing space.
		_acceptButton.interactable = (sanitizedName.Length >= RequiredPlayerNameLength && !string.IsNullOrEmpty(sanitizedName) && !sanitizedName.EndsWith(" "));
	}

	public override void OnAcceptButton()
	{
		if (!string.Equals(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerName, PlayerNameInput.text))
		{
			Singleton<AnalyticsManager>.Instance.PlayerNewUserName(PlayerNameInput.text);
		}
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdatePlayerName(PlayerNameInput.text);
		// The start time stays MinValue unless tutorial tracking was on at Init.
		TimeSpan timeSpan = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
		Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("003", "NameSelect", "002", "FirstNarrative", timeSpan);
		if (_onAcceptAction != null)
		{
			_onAcceptAction();
		}
		else if (_onCloseAction != null)
		{
			_onCloseAction();
		}
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}
}
