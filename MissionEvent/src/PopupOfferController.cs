using Boomlagoon.JSON;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using SelriNex.Unity.Core;
using SelriNex.Unity.Helpers;
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the offer window: slot 0 of offerItems is the staff card and slot 1 the consumable
/// bundle.
/// </summary>
public class PopupOfferController : SceneController
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private PopupOfferItem[] offerItems;
    [SerializeField]
    private List<Sprite> _consumableDescriptionIcons;
    [SerializeField]
    private Sprite[] _currencySprite;

    [SerializeField] private Text _timeText;
    [SerializeField] private Constants.TimeFormatLevelOfDetail _timeLevelOfDetail;

    private PopupOfferModel _popupOfferModel;
    private ProfilePopupOfferData _currentOfferProfile;
    private PopupOfferEntriesData _currentOfferData;
    private System.TimeSpan _lastTimeRemaining;

    public List<Sprite> ConsumableDescriptionIcons { get { return _consumableDescriptionIcons; } }
    public Sprite[] CurrencySprite { get { return _currencySprite; } }


    /// <summary>
    /// Basic scene initialization
    /// </summary>
    /// <param name="model">model</param>
    public override IEnumerator InitSequence(SceneModel model)
    {
        if (!_isInitialized)
        {
            _sceneModel = model;
            _popupOfferModel = model as PopupOfferModel;
            // titleTextKey must be set on the model before init, since it is localized here.
            _titleText.text = ScriptLocalization.Get(_popupOfferModel.titleTextKey);

            // Must run before the remaining time is cached, so Update compares against the offer
            // that is shown.
            setOfferConfiguration();

            _lastTimeRemaining = Singleton<ProfileManager>.Instance.LocalProfileData.getRemainingOfferTime();

            _isInitialized = true;
        }

        yield break;
    }

    public HospitalMainViewController getSceneController() {
        return _popupOfferModel.HospitalController;
    }

    /// <summary>
    /// Configure the Presented offers from remote configuration
    /// </summary>
    private void setOfferConfiguration()
    {
        _currentOfferProfile = Singleton<ProfileManager>.Instance.LocalProfileData.PopupOfferData;

        // offerNumber from the profile indexes the remote entries list directly, so it has to be
        // within its range.
        _currentOfferData = Singleton<DataManager>.Instance.PopupOfferEntriesDataList[_currentOfferProfile.offerNumber];

        // The bought flags come from the profile, so a reopened window shows items already
        // purchased.
        offerItems[0].init(_currentOfferData.Staffofferid, this, _currentOfferProfile.boughtStaff);
        offerItems[1].init(_currentOfferData.Consumableofferid, this, _currentOfferProfile.boughtConsumable);

    }

    /// <summary>
    /// Staff Offer bought state
    /// </summary>
    public void staffBought()
    {
       // Writes straight to the profile offer data; the item saves the profile after calling this.
       _currentOfferProfile.boughtStaff = true;
    }

    /// <summary>
    /// Consumable Offer bought state
    /// </summary>
    public void consumableBought()
    {
        _currentOfferProfile.boughtConsumable = true;
    }

    /// <summary>
    /// Callback for not enought cash for a given offer
    /// </summary>
    public void onNotEnoughCurrencyForOffer()
    {
        StartCoroutine(loadStoreScene());
    }

    /// <summary>
    /// Coroutine that will load the store scene
    /// </summary>
    private IEnumerator loadStoreScene()
    {
        // The offer popup is closed first so the store opens on its own, on the currency tab with
        // other tabs disabled.
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();

        StoreSceneModel model = new StoreSceneModel();
        model.hospitalController = _popupOfferModel.HospitalController;
        model.storeInitTab = StoreTabsType.Currencies;
        model.disableOtherTabs = true;
        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, model, false, false, false));
    }

    /// <summary>
    /// Scene updater
    /// </summary>
    public override void Update()
    {
        base.Update();

        // A countdown should only shrink, so a larger value means a new offer replaced the expired
        // one.
        System.TimeSpan remainingTime = Singleton<ProfileManager>.Instance.LocalProfileData.getRemainingOfferTime();

        //if the Remaining time is bigger that means the offer has been expired and a new one has been configured
        if (remainingTime > _lastTimeRemaining)
        {
            setOfferConfiguration();
        }

        //if the seconds are differents, means we can update the text
        if (_lastTimeRemaining.Seconds != remainingTime.Seconds)
        {
            _timeText.text = Constants.formatTimeCustom(remainingTime, _timeLevelOfDetail);
        }

        // Stored every frame so the next frame compares against this one.
        _lastTimeRemaining = remainingTime;
    }

    public HospitalMainViewController getHospitalController()
    {
        return _popupOfferModel.HospitalController;
    }

    public override void OnFocus()
    {

        //Set the hospital on the background
        _popupOfferModel.HospitalController.ToggleHospitalCamera(true, false);

        base.OnFocus();
    }
}
