/*
 * Lets the player name the hospital and pick a logo, either as a plain first setup or, with
 * EnableNameChange, as a paid change priced from the "ChangeHospitalNameLogo" bundle. Init fills
 * the input with the latest saved name or the localized default, picks which buttons show, and
 * validates the starting text. Each edit goes through OnPlayerNameChange, which strips characters
 * and sets both accept buttons from canAcceptLogoOrNameChange. The paid path buys the bundle, then
 * runs OnAcceptButton, which writes name and logo to the local profile, refreshes the scene logo,
 * runs the accept or close action and closes the pop-up.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class HospitalNamePopUpController : PopUpController
{
	/// <summary>
	/// Pairs a toggle with the logo ID stored in the profile.
	/// </summary>
	[Serializable]
	public struct Logo
	{
		public Toggle HospitalLogosToggle;

		public string ID;
	}

	public InputField HospitalNameInput;

	public Text PlaceholderName;

	public Text ChangeCostText;

	public Image changeCostImage;

	public Sprite[] currencySprite;

	/// <summary>
	/// Minimum length counted after filtering; with the default of 1 an empty name is rejected.
	/// </summary>
	public int RequiredHospitalNameLength = 1;

	private HospitalNamePopUpModel _hospitalPopUpModel;

	private Button _acceptButton;

	private Button _changeCostButton;

	private const string c_slotHospitalNameChange = "ChangeHospitalNameLogo";

	private int _transactionCost;

	private CurrencyTypes _transactionCurrency;

	public List<Logo> HospitalLogos = new List<Logo>();

	/// <summary>
	/// onLogoSelectionChange does nothing until this is set, so toggles switched on during Init
	/// play no sound.
	/// </summary>
	private bool _isInitialized;

	/// <summary>
	/// Stays MinValue unless tutorial step tracking is on when Init runs.
	/// </summary>
	private DateTime _tutorialStepStartTime = DateTime.MinValue;

	public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		_hospitalPopUpModel = (model as HospitalNamePopUpModel);
		Singleton<SlotManager>.Instance.getBundlePrice("ChangeHospitalNameLogo", out _transactionCost, out _transactionCurrency);
		// Button layout: 0 is the plain accept, 1 deny, 2 paid accept, 3 the button shown instead
		// of 2 when the player can't afford the change.
		_acceptButton = _buttonObjects[0].GetComponent<Button>();
		_changeCostButton = _buttonObjects[2].GetComponent<Button>();
		PlaceholderName.text = ScriptLocalization.Get(_hospitalPopUpModel.DefaultHospitalName);
		HospitalNameInput.text = (string.IsNullOrEmpty(Singleton<ProfileManager>.Instance.LocalProfileData.LatestHospitalName) ? ScriptLocalization.Get(_hospitalPopUpModel.DefaultHospitalName) : Singleton<ProfileManager>.Instance.LocalProfileData.LatestHospitalName);
		_titleText.text = ScriptLocalization.Get(_hospitalPopUpModel.titleTextKey);
		// Every button starts hidden; the mode below decides which become visible.
		foreach (GameObject buttonObject in _buttonObjects)
		{
			buttonObject.SetActive(value: false);
		}
		if (_hospitalPopUpModel.EnableNameChange)
		{
			AssignCurrentLogo(Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo);
			SetProperTransactionButton();
			_buttonTextLabels[2].text = ScriptLocalization.Get(model.buttonAcceptTextKey);
			_buttonTextLabels[1].text = ScriptLocalization.Get(model.buttonDeniedTextKey);
			ChangeCostText.text = _transactionCost.ToString();
			// Hard currency uses sprite 0; any other currency uses sprite 1.
			changeCostImage.sprite = ((_transactionCurrency != CurrencyTypes.HardCurrency) ? currencySprite[1] : currencySprite[0]);
		}
		else
		{
			_buttonObjects[0].SetActive(value: true);
			_buttonTextLabels[0].text = ScriptLocalization.Get(model.buttonAcceptTextKey);
		}
		_onAcceptAction = model.onAcceptAction;
		// Runs the filter and validation on the starting text so the buttons open in the right
		// state.
		OnPlayerNameChange(HospitalNameInput.text);
		if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
		{
			_tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
		}
		_isInitialized = true;
	}

	private void SetProperTransactionButton()
	{
		int currencyAmount = Singleton<SlotManager>.Instance.getCurrencyAmount(_transactionCurrency);
		// With a cost of 50 and 49 owned, button 3 shows instead of the paid accept.
		bool flag = currencyAmount >= _transactionCost;
		if (flag)
		{
			_buttonObjects[2].SetActive(value: true);
		}
		else
		{
			_buttonObjects[3].SetActive(value: true);
		}
		_buttonObjects[1].SetActive(value: true);
	}

	/// <summary>
	/// Returns the ID of the first toggle that is on, or an empty string when none is.
	/// </summary>
	private string GetCurrentLogo()
	{
		foreach (Logo hospitalLogo in HospitalLogos)
		{
			if (hospitalLogo.HospitalLogosToggle.isOn)
			{
				return hospitalLogo.ID;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// An ID with no matching entry leaves every toggle as it was.
	/// </summary>
	private void AssignCurrentLogo(string logoID)
	{
		foreach (Logo hospitalLogo in HospitalLogos)
		{
			if (hospitalLogo.ID == logoID)
			{
				hospitalLogo.HospitalLogosToggle.isOn = true;
				return;
			}
		}
	}

	public void onLogoSelectionChange(Toggle toggleSelected)
	{
		if (_isInitialized)
		{
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
			_changeCostButton.interactable = canAcceptLogoOrNameChange();
		}
	}

	private bool canAcceptLogoOrNameChange()
	{
		string hospitalName = HospitalNameInput.text;
		// The name must reach the required length and must not end in a space, so "Mercy " is
		// rejected.
		bool isNameValid = hospitalName.Length >= RequiredHospitalNameLength && !string.IsNullOrEmpty(hospitalName) && !hospitalName.EndsWith(" ");
		if (!isNameValid)
		{
			return false;
		}
		// In paid mode, a request whose logo and name both match the saved ones is refused, so the
		// player can't pay for no change.
		if (_hospitalPopUpModel.EnableNameChange && Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo == GetCurrentLogo() && string.Equals(Singleton<ProfileManager>.Instance.LocalProfileData.LatestHospitalName, hospitalName))
		{
			return false;
		}
		return true;
	}

	public void OnRequestMoreChashButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		StoreSceneModel storeSceneModel = new StoreSceneModel();
		storeSceneModel.hospitalController = _hospitalPopUpModel.sceneController;
		storeSceneModel.storeInitTab = StoreTabsType.Currencies;
		storeSceneModel.disableOtherTabs = true;
		storeSceneModel.postDisplayHospitalPopup = true;
		// Opens the store on the currencies tab with the other tabs disabled and a flag to show
		// the hospital pop-up afterwards, then closes this pop-up.
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, storeSceneModel));
		Singleton<AnalyticsManager>.Instance.UiElement("FIPU_002");
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	public void OnPlayerNameChange(string modifiedName)
	{
		// Removes everything except word characters and spaces, e.g. "St. Ann's!" becomes "St
		// Anns", and writes the result back into the field.
		string filteredName = Regex.Replace(modifiedName, "[^\\w ]", string.Empty);
		HospitalNameInput.text = filteredName;
		bool canAccept = canAcceptLogoOrNameChange();
		_acceptButton.interactable = canAccept;
		_changeCostButton.interactable = canAccept;
	}

	public void OnHospitalInfoChangeRequestButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		// Builds the purchase description from which of name and logo differ from the profile's
		// current values.
		bool flag = Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName != HospitalNameInput.text;
		bool flag2 = Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo != GetCurrentLogo();
		string empty = string.Empty;
		if (flag && flag2)
		{
			empty = "Logo and name change";
		}
		else if (flag)
		{
			empty = "Name change";
		}
		else if (flag2)
		{
			empty = "Logo change";
		}
		// The bundle is bought before OnAcceptButton writes the new values; the profile is saved
		// afterwards.
		Singleton<SlotManager>.Instance.buyBundle("ChangeHospitalNameLogo", Constants.REASON_HOSPITAL_LOGO_UPDATE, Constants.SLOT_INFOSCREEN, empty);
		OnAcceptButton();
		Singleton<ProfileManager>.Instance.SaveProfile(true);
	}

	public override void OnPassButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	public override void OnAcceptButton()
	{
		// An empty saved hospital name marks the first-time tutorial step: time since Init is
		// reported, and when mission MI002 is active the scene controller's step timer restarts.
		if (string.IsNullOrEmpty(Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName))
		{
			TimeSpan timeSpan = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
			Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("008", "LogoSelect", "007", "SecondNarrative", timeSpan);
			if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && Singleton<MissionManager>.Instance.isMissionActive("MI002") && _hospitalPopUpModel.sceneController != null)
			{
				_hospitalPopUpModel.sceneController.TutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
			}
		}
		// The latest name is updated first; the comparison below uses HospitalName, which is
		// written only after it.
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdateLatestHospitalName(HospitalNameInput.text);
		// Analytics hears about the update only when the name or the logo actually differs.
		if (Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName != HospitalNameInput.text || Singleton<ProfileManager>.Instance.LocalProfileData.HospitalLogo != GetCurrentLogo())
		{
			Singleton<AnalyticsManager>.Instance.HospitalNameOrLogoUpdate(HospitalNameInput.text, GetCurrentLogo());
		}
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdateHospitalName(HospitalNameInput.text);
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdateHospitalLogoID(GetCurrentLogo());
		if (_hospitalPopUpModel.sceneController != null)
		{
			_hospitalPopUpModel.sceneController.RefreshLogo();
		}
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
