/*
 * Drives the pre-operation briefing screen by forwarding button presses to the
 * BriefSceneController stored in Init and logging each press through AnalyticsManager. It also
 * manages a single consumable toggle. Init must run before any handler, because every handler that
 * touches the controller dereferences _sceneController. The back press either exits straight to
 * the hospital or, when staff energy is needed, opens a confirmation popup whose accept and
 * decline callbacks are the two private exit methods. The store button adds the store scene on its
 * consumables tab. Once SetConsumableInUse runs, the store button is hidden and the toggle locked,
 * so the consumable choice is fixed.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BriefScreenLogic : MonoBehaviour
{
    [SerializeField]
    private AnimationClip _buttonSelectionInClip;
    [SerializeField]
    private Image _fadeBackground;
    [SerializeField]
    private Toggle _consumableHypothermyToggle;
    [SerializeField]
    private Text _consumableHypothermyText;
    [SerializeField]
    private GameObject _consumableHypothermyFeedbackObj;
    [SerializeField]
    private GameObject _HypotermyConsumableVFX;
    [SerializeField]
    private GameObject _storeButton;

    /// <summary>
    /// Localization term keys for the exit confirmation popup built in OnBackButton.
    /// </summary>
    const string c_exitTitle = "General/Message_Warning";
    const string c_exitSubTitle = "SurgeryMenus/Menu_Pause_Exit_PopUp_Title";
    const string c_exitDescription = "SurgeryBriefing/Surgery_Exit";
    const string c_exitAcceptText = "General/Message_Confirm";
    const string c_exitDeclineText = "General/Message_Cancel";

    private BriefSceneController _sceneController;
    /// <summary>
    /// Set only by Init; it decides whether leaving the briefing needs confirmation.
    /// </summary>
    private bool _needsStaffEnergy = false;

    public AnimationClip ButtonSelectionInClip
    {
        get { return _buttonSelectionInClip; }
    }

    public Image FadeBackground
    {
        get { return _fadeBackground; }
    }

    /// <summary>
    /// Reads the toggle directly, so it reports the player's current choice, not whether an item
    /// was actually consumed.
    /// </summary>
    public bool hypothermyOn
    {
        get { return _consumableHypothermyToggle.isOn; }
    }

    /// <summary>
    /// Also hides the fade background, so the screen starts without the fade overlay.
    /// </summary>
    public void Init(BriefSceneController controller, bool needsStaffEnergy)
    {
        _sceneController = controller;
        _needsStaffEnergy = needsStaffEnergy;
        _fadeBackground.gameObject.SetActive(false);
    }

    public void OnPressOperation1()
    {
        // The three operation buttons map to zero-based indices 0, 1 and 2.
        _sceneController.selectOperation(0);
        AnalyticsManager.Instance.UiElement("BRIE_003");
    }

    public void OnPressOperation2()
    {
        _sceneController.selectOperation(1);
        AnalyticsManager.Instance.UiElement("BRIE_004");
    }

    public void OnPressOperation3()
    {
        _sceneController.selectOperation(2);
        AnalyticsManager.Instance.UiElement("BRIE_005");
    }

    public void OnBackButton()
    {
        // When no staff energy is needed, the exit runs at once with no popup.
        if (!_needsStaffEnergy)
        {
            OnExitConfirmation();
        }
        else
        {
            // The popup only stores the callbacks: accept runs OnExitConfirmation, and decline
            // plays the cancel sound and closes the popup.
            PopUpManager.Instance.ShowPopUp(new SmallPopUpModel()
            {
                showWarningIcons = true,
                titleTextKey = c_exitTitle,
                secondaryTitleKey = c_exitSubTitle,
                buttonAcceptTextKey = c_exitAcceptText,
                buttonDeniedTextKey = c_exitDeclineText,
                descriptionTextKey = c_exitDescription,
                onAcceptAction = OnExitConfirmation,
                onDeclineAction = OnExitDecline,
            });
        }
    }

    private void OnExitConfirmation()
    {
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        _sceneController.OnGoToHospital();
        AnalyticsManager.Instance.UiElement("BRIE_001");
    }

    private void OnExitDecline()
    {
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonCancel);
        PopUpManager.Instance.CloseCurrentPopUp();
    }

    public void OnStoreButtonClick()
    {
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        // Adds the store scene with this screen's controller instead of a hospital controller,
        // opened on the Consumables tab with the other tabs disabled.
        StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StoreScene,
                                                                     new StoreSceneModel()
                                                                     {
                                                                         hospitalController = null,
                                                                         briefController = _sceneController, 
                                                                         storeInitTab = StoreTabsType.Consumables, 
                                                                         disableOtherTabs = true
                                                                     },
                                                                     true));

        AnalyticsManager.Instance.UiElement("BRIE_002");
    }

    /// <summary>
    /// Receives the toggle's new value. Analytics is logged only when switching on, while the
    /// controller, the sound and the VFX follow both directions.
    /// </summary>
    public void ToggleHypothermy( bool isOn )
    {
        if (isOn)
        {
            AnalyticsManager.Instance.UiElement("BRIE_006");
        }
        _sceneController.ManageHypotermy(isOn);
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery);
        _HypotermyConsumableVFX.SetActive(isOn);

    }

    /// <summary>
    /// Shows the stock count and enables the toggle only when at least one item is held; for
    /// example, 0 items leaves the toggle not interactable.
    /// </summary>
    public void UpdateConsumablesAmount()
    {
        int amount = ConsumableManager.Instance.GetHypothermyItemAmount();
        _consumableHypothermyText.text = amount.ToString();
        _consumableHypothermyToggle.interactable = amount > 0;
    }

    /// <summary>
    /// Returns true only for Hypothermy with the toggle on; in that case it shows the feedback
    /// object and the text displays the value returned by SetConsumableUse. For any type or
    /// outcome, the store button is hidden and the toggle locked.
    /// </summary>
    public bool SetConsumableInUse(ConsumableType type)
    {
        bool used = false;

        switch (type) {
            case ConsumableType.Hypothermy:
                if (_consumableHypothermyToggle.isOn)
                {
                    _consumableHypothermyFeedbackObj.SetActive(true);
                    _consumableHypothermyText.text = ConsumableManager.Instance.SetConsumableUse(type).ToString();
                    used = true;
                }
                break;
        }

        _storeButton.SetActive(false);
        _consumableHypothermyToggle.interactable = false;
        return used;
    }

    public void LockHypothermyState()
    {
        _consumableHypothermyToggle.interactable = false;
    }

    public void SetConsumableButtonsActivation(bool activation)
    {
        // Toggles the toggle's parent object, so the whole group containing it is shown or hidden.
        _consumableHypothermyToggle.transform.parent.gameObject.SetActive(activation);
    }
}
