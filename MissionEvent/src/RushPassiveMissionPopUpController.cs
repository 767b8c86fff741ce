/*
 * Drives the pop-up that lets the player pay to finish a running passive mission at once. Init
 * wires a proportional cost calculator whose callbacks keep the cost labels, currency icons and
 * countdown current, and whose end callback closes the pop-up. A server check runs alongside and
 * can stack a no-connection pop-up on top. When accept is pressed, OnDoRush checks the balance
 * again and then either pays and rushes the mission through the passive mission manager, or opens
 * the store on its currencies tab. A matching free-rush id in general data forces the cost to
 * zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RushPassiveMissionPopUpController : PopUpController
{
    [SerializeField] private GameObject _notEnoughCurrencyButton = null;
    [SerializeField] private Text _countDownTimer = null;
    [SerializeField] private Text _rushProcessCostLabel = null;
    [SerializeField] private Text _rushProcessCostLabelOnButton = null;
    /// <summary>
    /// Produces the countdown and cost updates through the three callbacks set in Init.
    /// </summary>
    [SerializeField] private ProportionalCostLogic _rushProcessCostCalculator = null;

    [I2.Loc.TermsPopup]
    [SerializeField] private string _rushProcessConfirmationAcceptText;

    [I2.Loc.TermsPopup]
    [SerializeField] private string _notEnoughMoneyAcceptText;

    [I2.Loc.TermsPopup]
    [SerializeField] private string _closePopUpButtonKey;

    /// <summary>
    /// Every image here gets the same currency sprite in UpdateRushCost.
    /// </summary>
    [SerializeField] private Image[] _costImage;

    /// <summary>
    /// Index 0 is used for hard currency and index 1 for any other currency type.
    /// </summary>
    [SerializeField] private Sprite[] _currencySprite;

    private RushPassiveMissionPopUpModel _popUpModel = null;
    /// <summary>
    /// Stays zero until the calculator first reports a cost, and is forced to zero for a free rush.
    /// </summary>
    private int _rushProcessCost = 0;
    private CurrencyTypes _rushProcessCostType;
    private System.TimeSpan _timeRemaining;

    private const string c_freeRushKey = "DepartmentMenus/PopUp_FreeOffer";
    private bool _isFreeRush = false;

    [SerializeField] private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;

    public override void Init(PopUpModel model)
    {
        // Set on the model before base.Init runs, so the model already holds the rush handler when
        // the base class is initialized from it.
        model.onAcceptAction = OnDoRush;
        base.Init(model);

        // Label 0 belongs to the rush button that UpdateButtons shows or hides, and label 1
        // belongs to the close button.
        _buttonTextLabels[0].text = I2.Loc.ScriptLocalization.Get(_rushProcessConfirmationAcceptText);
        _buttonTextLabels[1].text = I2.Loc.ScriptLocalization.Get(_closePopUpButtonKey);

        // At this point no cost has been reported, so the check compares against the initial cost
        // of zero.
        UpdateButtons();

        _popUpModel = model as RushPassiveMissionPopUpModel;

        GeneralDataData generalData;
        // The rush is free only when the configured entry exists and its string value equals this
        // mission's id.
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FreeRushPassiveMissionId, out generalData) && generalData.Stringvalue == _popUpModel.passiveMission.id)
        {
            _isFreeRush = true;
        }

        // Wired before the calculator's Init so that any cost or countdown it reports from then on
        // reaches this controller.
        _rushProcessCostCalculator.UpdateCostAction = UpdateRushCost;
        _rushProcessCostCalculator.UpdateSecondsAction = UpdateProcessCountdown;
        _rushProcessCostCalculator.EndAction = Singleton<PopUpManager>.Instance.CloseCurrentPopUp;

        _rushProcessCostCalculator.Init(_popUpModel.ProcessTotalTime, _popUpModel.ProcessRemainingTime, _popUpModel.ValueForRushingPerHour, _popUpModel.ValueForRushingType);
        model.onCloseAction = () => { };

        OverrideButtonsConfigurationForFTUE();

        // Runs alongside the open pop-up and does not hold up Init.
        StartCoroutine(CheckNetworkConnectionRoutine());
    }

    private IEnumerator CheckNetworkConnectionRoutine()
    {
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();

        // Waits for the connection test to finish before ServerIsOffline is read.
        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());

        if (Singleton<WebRequestManager>.Instance.ServerIsOffline)
        {
            InternetNotConnectedPopUpModel internetNotConnectedPopUpModel = new InternetNotConnectedPopUpModel();
            internetNotConnectedPopUpModel.popUpIndex = PopUpSceneIndex.InternetNotDetectedPopUp;
            internetNotConnectedPopUpModel.onDeclineAction = () =>
            {
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
                // The second close dismisses whichever pop-up becomes current once the connection
                // pop-up is gone, normally this rush pop-up.
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            };
            Singleton<PopUpManager>.Instance.ShowPopUp(internetNotConnectedPopUpModel);
        }

        // Reached whether or not the server was offline, so the overlay is always hidden once the
        // test ends.
        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    private void UpdateButtons()
    {
        int playerCurrency = Singleton<SlotManager>.Instance.getCurrencyAmount(_rushProcessCostType);

        // An equal balance counts as enough: with a balance of 50 and a cost of 50, the rush
        // button shows.
        bool canBuy = playerCurrency >= _rushProcessCost;
        _buttonObjects[0].gameObject.SetActive(canBuy);
        _notEnoughCurrencyButton.SetActive(!canBuy);
    }

    private void UpdateProcessCountdown(System.TimeSpan timeRemaining)
    {
        Constants.formatTimeAndSetText(_countDownTimer, timeRemaining, true);
        _timeRemaining = timeRemaining;
    }

    /// <summary>
    /// A free rush ignores newCost but still takes costType, so the currency icon keeps following
    /// the calculator. For example, newCost 120 with a free rush stores 0 and shows the free-offer
    /// text.
    /// </summary>
    private void UpdateRushCost(int newCost, CurrencyTypes costType)
    {
        Sprite currencySpriteToUse;

        if (_isFreeRush)
        {
            _rushProcessCost = 0;
            _rushProcessCostLabel.text = I2.Loc.ScriptLocalization.Get(c_freeRushKey);
            _rushProcessCostLabelOnButton.text = I2.Loc.ScriptLocalization.Get(c_freeRushKey);
        }
        else
        {
            _rushProcessCost = newCost;
            _rushProcessCostLabel.text = Constants.GetCultureLocalizedAmount(_rushProcessCost);
            _rushProcessCostLabelOnButton.text = Constants.GetCultureLocalizedAmount(_rushProcessCost);
        }

        _rushProcessCostType = costType;
        currencySpriteToUse = _rushProcessCostType != CurrencyTypes.HardCurrency ? _currencySprite[1] : _currencySprite[0];

        for (int i = 0; i < _costImage.Length; i++)
        {
            _costImage[i].sprite = currencySpriteToUse;
        }

        // Refreshes the buttons right away, because a new cost or currency type can change whether
        // the player can afford the rush.
        UpdateButtons();
    }

    private void OnDoRush()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

        int playerCurrency = Singleton<SlotManager>.Instance.getCurrencyAmount(_rushProcessCostType);

        // The balance is read again here because it may have changed since the buttons were last
        // updated.
        if (playerCurrency >= _rushProcessCost)
        {
            // Stops the calculator before the currency is taken.
            _rushProcessCostCalculator.StopUpdating();
            Singleton<SlotManager>.Instance.removeCurrency(_rushProcessCost, _rushProcessCostType, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Rush, _popUpModel.passiveMission.id, Constants.REASON_RUSH_PASSIVE_MISSION);
            rushAction();
        }
        else
        {
            // If the player cannot afford the rush, the store opens on the currencies tab with its
            // other tabs disabled, and this pop-up is left open.
            StoreSceneModel storeTransitionModel = new StoreSceneModel();
            storeTransitionModel.hospitalController = _popUpModel.sceneController;
            storeTransitionModel.storeInitTab = StoreTabsType.Currencies;
            storeTransitionModel.disableOtherTabs = true;
            StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, storeTransitionModel));
        }
    }

    private void rushAction()
    {
        // Receives the cost actually charged, which is 0 for a free rush, along with its currency
        // type.
        Singleton<PassiveMissionManager>.Instance.rushPassiveMission(_popUpModel.passiveMission, _rushProcessCost, _rushProcessCostType);
        Singleton<ProfileManager>.Instance.SaveProfile();
    }

    private void OverrideButtonsConfigurationForFTUE()
    {
        // Runs last in Init, after the buttons and labels have been set, and calls TryToDeactivate
        // on every configured element.
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }
}
