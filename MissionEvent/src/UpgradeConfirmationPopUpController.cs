/*
 * Shows a confirmation popup for upgrading a department by one level, with each stat shown at its
 * current and next level. Init puts the accept, decline and close callbacks on the model, calls
 * the base Init, and then fills in the title, stats, cost, delay and button labels from the
 * model's department data. The stat rows shown depend on the department's logic type.
 * _doUpgradeCost is set only in Init and is read by UpdateButtons and OnDoUpgrade, so both rely on
 * Init having run first. Accepting checks soft currency again before calling UpgradeRoom, and the
 * shop path closes the popup and shows the same model again when the store scene backs out.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeConfirmationPopUpController : PopUpController {
	
	[SerializeField] private GameObject _statsContainer = null;
	[SerializeField] private GameObject _notEnoughCurrencyButton = null;
	[SerializeField] private Text _upgradeCostLabel = null;
	[SerializeField] private Text _upgradeTimeCostLabel = null;
	[SerializeField] private Image _upgradeCostImage = null;
	[SerializeField] private Sprite[] _currencySprite = null;
	[SerializeField] private Text _upgradeCostLabelOnButton = null;
	[SerializeField] private Text _currentStaffValue = null;
	[SerializeField] private Text _upgradedStaffValue = null;
	[SerializeField] private GameObject _timeInfoContainer = null;
	[SerializeField] private Text _currentTimeValue = null;
	[SerializeField] private Text _upgradedTimeValue = null;
	[SerializeField] private GameObject _poolCapContainer = null;
	[SerializeField] private Text _poolCapTitle = null;
	[SerializeField] private Text _currentPoolCap = null;
	[SerializeField] private Text _upgradedPoolCap = null;
	[SerializeField] private GameObject _currentCashContainer = null;
	[SerializeField] private Text _currentCashValue = null;
	[SerializeField] private Text _upgradedCashValue = null;
	[TermsPopup]
	[SerializeField] private string _upgradeConfirmationAcceptText = null;

	[Header("Research Department Upgrade")]
	[SerializeField] private GameObject _researchTopicsContainer = null;
	[SerializeField] private Text _researchTopicsCurrent = null;
	[SerializeField] private Text _researchTopicsUpgraded = null;

	[Header("Boost Rewards Configuration")]
	[SerializeField] private StaffBoostHUDHandler _earningsBoostReward = null;
	[SerializeField] private StaffBoostHUDHandler[] _cycleTimeBoostReward = null;

	/// <summary>
	/// Set in Init with an `as` cast, so it is null for any other model type, and the reads that
	/// follow in Init would then throw a NullReferenceException.
	/// </summary>
	private UpgradeConfirmationPopUpModel _popUpModel = null;
	/// <summary>
	/// Filled by GetCostToUpgrade in Init and compared against the player's soft currency in both
	/// UpdateButtons and OnDoUpgrade.
	/// </summary>
	private int _doUpgradeCost = 0;

	private const string c_popUpTitleKey = "DepartmentMenus/PopUp_DoUpgrade_Title";

	private const string c_popUpAcceptKey = "General/Message_Confirm";
	private const string c_popUpDeclineKey = "General/Message_Cancel";

	public override void Init(PopUpModel model) {

		// The callbacks are assigned before base.Init runs. Decline plays a cancel sound, logs
		// analytics and closes the current popup, while close only logs analytics, using the same
		// element id as decline.
		model.onAcceptAction = OnDoUpgrade;
		model.onDeclineAction = () => {
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
			Singleton<AnalyticsManager>.Instance.UiElement("UPPU_002");
			Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
		};
		model.onCloseAction = () => {
			Singleton<AnalyticsManager>.Instance.UiElement("UPPU_002");
		};

		base.Init(model);
		
		_popUpModel = model as UpgradeConfirmationPopUpModel;
		
		// The title is built as localized name, " | ", localized level label, a space and the
		// current level, for example "<name> | <label> 3".
		_titleText.text = ScriptLocalization.Get(_popUpModel.CurrentDepartmentConfigData.Namelocalizedkey) + " | "
		+ ScriptLocalization.Get("MissionList/Mission_Room_Level") + " " + _popUpModel.CurrentDepartmentData.Level;
		UpdateDescriptionText();

		CurrencyTypes currencyType;
		// The currency type returned here only chooses the cost icon below. Affordability is
		// always checked against soft currency.
		_popUpModel.CurrentDepartmentObjectLogic.GetCostToUpgrade(
			out _doUpgradeCost, out currencyType);
		_upgradeCostLabel.text = Constants.GetCultureLocalizedAmount(_doUpgradeCost);
		_upgradeCostLabelOnButton.text = Constants.GetCultureLocalizedAmount(_doUpgradeCost);

		float upgradeDelay = DepartmentObjectLogic.getUpgradeDelay(_popUpModel.CurrentDepartmentConfigData, _popUpModel.CurrentDepartmentData.Level);
		Constants.formatTimeAndSetText(_upgradeTimeCostLabel, TimeSpan.FromSeconds(upgradeDelay));
		// HardCurrency uses sprite index 0 and every other currency uses index 1, so the array
		// needs at least two entries.
		_upgradeCostImage.sprite = currencyType == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];

		// Label index 0 is the accept button and index 1 is the decline button, matching the
		// _buttonObjects[0] accept button toggled in UpdateButtons.
		_buttonTextLabels[0].text = ScriptLocalization.Get(_upgradeConfirmationAcceptText);
		_buttonTextLabels[1].text = ScriptLocalization.Get(c_popUpDeclineKey);

		// This must run after _doUpgradeCost is set above, or it would compare against zero and
		// always show the accept button.
		UpdateButtons();
	}
	
	/// <summary>
	/// Each stat is computed at Level and at Level + 1. When the two values are equal, the upgraded
	/// value is recolored white; otherwise it keeps the color set on the component.
	/// </summary>
	private void UpdateDescriptionText() {
		int currentLevel = _popUpModel.CurrentDepartmentData.Level;
		int nextLevel = _popUpModel.CurrentDepartmentData.Level + 1;
		
		// Staff (Capacity)
		int currentStaffSlots = DepartmentObjectLogic.getStaffSlots(_popUpModel.CurrentDepartmentConfigData, currentLevel);
		int upgradedStaffSlots = DepartmentObjectLogic.getStaffSlots(_popUpModel.CurrentDepartmentConfigData, nextLevel);
		_currentStaffValue.text = currentStaffSlots.ToString();
		_upgradedStaffValue.text = upgradedStaffSlots.ToString();
		if (currentStaffSlots == upgradedStaffSlots) {
			_upgradedStaffValue.color = Color.white;
		}

		// EnergyRegenerator departments show cycle time without the pool row. Research departments
		// show only the topic counts. All other types show both cycle time and pool capacity.
		if (_popUpModel.CurrentDepartmentConfigData.DEPARTMENTLOGICTYPE == DepartmentLogicType.EnergyRegenerator) {
			// Pool Cap doesn't have any info, hide this map.
			_poolCapContainer.gameObject.SetActive(false);

			initializeCycleInfo(currentLevel, nextLevel);
		}
		else if (_popUpModel.CurrentDepartmentConfigData.DEPARTMENTLOGICTYPE == DepartmentLogicType.Research) {
			// Research Department will show stats only relevant to Research
			initializeResearchDepartmentInfo();

		} else {
			initializeCycleInfo(currentLevel, nextLevel);

			initializePoolInfo(currentLevel, nextLevel);
		}
	}

	private void initializeResearchDepartmentInfo() {
		// i holds the child count and j starts at 1, so the first child stays visible and every
		// later child is hidden. With 4 children, indices 1, 2 and 3 are deactivated.
		for (int i = _statsContainer.transform.childCount, j = 1; j < i; j++) {
			Transform child = _statsContainer.transform.GetChild(j);
			child.gameObject.SetActive(false);
		}

		_researchTopicsContainer.SetActive(true);

		List<ResearchTopicDataEntriesData> allTopics
			= new List<ResearchTopicDataEntriesData>(Singleton<DataManager>.Instance.ResearchTopicDataMap.Values);
		
		// Both lists start as separate copies of every topic, so each RemoveAll filters its own
		// copy without affecting the other.
		List<ResearchTopicDataEntriesData> currentVisibleTopics = new List<ResearchTopicDataEntriesData>(allTopics);
		List<ResearchTopicDataEntriesData> upgradedVisibleTopics = new List<ResearchTopicDataEntriesData>(allTopics);

		// determine what are the topics we show in current level...
		currentVisibleTopics.RemoveAll(x => !Singleton<ResearchTopicManager>.Instance.IsResearchTopicValid(x.Entryid, false));

		// determine what are topics we should be showing after upgrade
		upgradedVisibleTopics.RemoveAll(x => !Singleton<ResearchTopicManager>.Instance.IsResearchTopicValid(x.Entryid, true));

		// These are counts of topics for which IsResearchTopicValid returns true with the flag
		// false and true respectively, not lists of the topics.
		_researchTopicsCurrent.text = currentVisibleTopics.Count.ToString();
		_researchTopicsUpgraded.text = upgradedVisibleTopics.Count.ToString();
	}

	/// <summary>
	/// The ideal working cycle times are seconds from the department logic, converted to TimeSpan
	/// so the equality check and the formatting use the same values.
	/// </summary>
	private void initializeCycleInfo(int departmentLevel, int departmentNextLevel) {
		TimeSpan currentCycleTime
			= TimeSpan.FromSeconds(_popUpModel.CurrentDepartmentObjectLogic.GetIdealWorkingCycleTime(departmentLevel));
		TimeSpan upgradedCycleTime
			= TimeSpan.FromSeconds(_popUpModel.CurrentDepartmentObjectLogic.GetIdealWorkingCycleTime(departmentNextLevel));
		Constants.formatTimeAndSetText(_currentTimeValue, currentCycleTime);
		Constants.formatTimeAndSetText(_upgradedTimeValue, upgradedCycleTime);
		if (currentCycleTime == upgradedCycleTime) {
			_upgradedTimeValue.color = Color.white;
		}
	}

	/// <summary>
	/// The pool row's title comes from the department config, and its values are capacities at the
	/// two levels passed in.
	/// </summary>
	private void initializePoolInfo(int departmentLevel, int departmentNextLevel) {
		_poolCapTitle.text
			= DepartmentObjectLogic.getPoolCapacityName(_popUpModel.CurrentDepartmentConfigData);
		
		int currentPoolCap
			= DepartmentObjectLogic.getPoolCapacity(_popUpModel.CurrentDepartmentConfigData, departmentLevel);
		int upgradedPoolCap
			= DepartmentObjectLogic.getPoolCapacity(_popUpModel.CurrentDepartmentConfigData, departmentNextLevel);
		_currentPoolCap.text = currentPoolCap.ToString();
		_upgradedPoolCap.text = upgradedPoolCap.ToString();
		if (currentPoolCap == upgradedPoolCap) {
			_upgradedPoolCap.color = Color.white;
		}
	}

	/// <summary>
	/// Passes the department's current staff empathy bonus factor to every handler in
	/// _cycleTimeBoostReward.
	/// </summary>
	private void initializeBoostInfo() {
		for (int i = 0; i < _cycleTimeBoostReward.Length; i++) {
			_cycleTimeBoostReward[i].set(_popUpModel.CurrentDepartmentObjectLogic.CurrentStaffEmpathyBonusFactor);
		}
	}

	/// <summary>
	/// Checks whether current UI buttons in the popup should become disabled or enabled.
	/// </summary>
	private void UpdateButtons() {
		int cashPlayerCanSpend = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency); // no containers self-upgradable uses hard-currency.
		// Equal amounts count as affordable: with 500 soft currency and a cost of 500, the accept
		// button is shown.
		bool hasCurrency = cashPlayerCanSpend >= _doUpgradeCost;
		// Exactly one of the accept button and the not-enough-currency button is active at a time.
		_buttonObjects[0].gameObject.SetActive(hasCurrency);
		_notEnoughCurrencyButton.SetActive(!hasCurrency);
	}
	#region button callbacks

	private void OnDoUpgrade() {
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A);
		int cashPlayerCanSpend = Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency); // no containers self-upgradable uses hard-currency.
		// Currency is read again when the button is pressed rather than reusing the Init result.
		// If it is short, no upgrade happens, but the sound and analytics still run.
		if (cashPlayerCanSpend >= _doUpgradeCost) {
			_popUpModel.CurrentDepartmentContainer.UpgradeRoom();
		}

		Singleton<AnalyticsManager>.Instance.UiElement("UPPU_001");
	}

	public void OnGoToShop() {
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		// The store opens on the Consumables tab with the other tabs disabled, and its back
		// transition shows this same popup model again.
		StoreSceneModel model = new StoreSceneModel();
		model.hospitalController = _popUpModel.SceneController;
		model.storeInitTab = StoreTabsType.Consumables;
		model.disableOtherTabs = true;
		model.OnBackTransitionAction = () => {
			Singleton<PopUpManager>.Instance.ShowPopUp(_popUpModel);
		};

		// The store scene loads additively through a coroutine started on this component, and the
		// popup is closed right after that coroutine starts.
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model));
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();

		Singleton<AnalyticsManager>.Instance.UiElement("UPPU_003");
	}

	#endregion
}
