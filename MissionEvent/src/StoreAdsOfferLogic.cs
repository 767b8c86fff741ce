/*
 * Drives a store tile that grants hard currency for watching a rewarded fullscreen video. It
 * subscribes to the ad SDK events in Awake and unsubscribes in OnDestroy. Each OnEnable resets the
 * tile to its waiting panel, reads the reward amount from the config and requests a video.
 * Availability callbacks then switch it to an unlocked or locked panel, depending on whether the
 * profile allows another video. A click runs a server connection test before playing the video.
 * AdFinished grants the reward only for a video this tile started, then requests a new one. Update
 * polls the profile cooldown to unlock the tile again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SelriNex.Unity;
using SelriNex.Unity.Base.SDK;
using SelriNex.Unity.Helpers;

/// <summary>
/// At any time exactly one of three panels is active: _offerInColdownObj (waiting for an ad),
/// _offerLockedObj (video limit reached) or _offerUnlockedObj (playable).
/// </summary>
public class StoreAdsOfferLogic : MonoBehaviour
{
    //the specific offer item UI references
    [SerializeField] private Text _offerNameText;
    [SerializeField] private Text _offerDescriptionText;
    [SerializeField] private Image _offerImage;
    [SerializeField] private Text _offerPriceText;
    [SerializeField] private GameObject _offerLockedObj;
    [SerializeField] private GameObject _offerUnlockedObj;
    /// <summary>
    /// Shown while no video is loaded and right after every finished video, until the SDK reports
    /// availability again.
    /// </summary>
    [SerializeField] private GameObject _offerInColdownObj;
    [SerializeField] private Text _offerLockedTitleText;
    [SerializeField] private Text _offerLockedDescText;
    /// <summary>
    /// Receives the HH:MM:SS countdown written by Update while the profile cooldown runs.
    /// </summary>
    [SerializeField] private Text _offerLockedTimerText;
    [SerializeField] private GameObject _offerHighlightObj;
    /// <summary>
    /// Layer 0 of this animator toggles the info panel through its Show and Hide triggers.
    /// </summary>
    [SerializeField] private Animator _infoButtonAnimator;

    [SerializeField] [Tooltip("For consumables and currency offers")]
    private Text _quantityValue;

    /// <summary>
    /// reference to the store scroll view logic, so the offer can refresh the data if bought
    /// </summary>
    private StoreScrollViewLogic _storeViewLogic;

    /// <summary>
    /// Stays NotAvailable until the SDK reports a fullscreen video, then becomes Buyable or
    /// NotBuyable.
    /// </summary>
    private StoreOfferState _offerState;

    /// <summary>
    /// Tracks which trigger the next info press sends; it flips only when a trigger is actually
    /// sent.
    /// </summary>
    private bool _isInfoDisplayed;

    /// <summary>
    /// defines the currency we are going to use
    /// </summary>
    private CurrencyTypes _costType;
    /// <summary>
    /// Stores the title localization key
    /// </summary>
    private string _titleKey;
    /// <summary>
    /// stores the description localization key
    /// </summary>
    private string _descKey;
    /// <summary>
    /// amount of the reward given if click
    /// </summary>
    private int _amount;
    /// <summary>
    /// The cost in hard Currency to obtain this offer
    /// </summary>
    private int _cost;
    /// <summary>
    /// defines if the offer is highlighted or not
    /// </summary>
    private bool _isHighlighted;
    /// <summary>
    /// defines if the offer is a sale, and the price that has for the sale
    /// </summary>
    private bool _isSale;
    /// <summary>
    /// defines the cost for the offer when is on sale
    /// </summary>
    private int _saleCost;
    /// <summary>
    /// defines the player reputation needed to be able to buy this
    /// </summary>
    private int _reputationRequirement;
    /// <summary>
    /// if the offer requires to be above a certain cap amount, this stores the owned amount
    /// </summary>
    private int _ownedAmount;
    /// <summary>
    /// if the offer requires to have a certain amount below the cap, this defines the amount
    /// </summary>
    private int _maxCapAmount;

    /// <summary>
    /// Mirrors whether the profile currently allows another video; Update polls the cooldown while
    /// it is false.
    /// </summary>
    private bool _isVideoAvailable;

    /// <summary>
    /// true while a rewarded video started by this offer is playing
    /// </summary>
    private bool _isWaitingForVideo;

    /// <summary>
    /// Read-only view of the tile state for other code.
    /// </summary>
    public StoreOfferState OfferState { get { return _offerState; } }

    private void Awake()
    {
        // Subscribing in Awake means the handlers also run while the object is disabled, until
        // OnDestroy removes them.
        SelriNex.Unity.Spil.Instance.OnAdAvailable += OnAdAvailable;
        SelriNex.Unity.Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
        SelriNex.Unity.Spil.Instance.OnAdStarted += AdOpened;
        SelriNex.Unity.Spil.Instance.OnAdFinished += AdFinished;
    }

    /// <summary>
    /// Only the scroll view logic is kept; AdFinished uses it to play the currency effect, so Init
    /// must be called before a video completes.
    /// </summary>
    public void Init(StoreTabsType tabsType, string offerId, StoreScrollViewLogic viewLogic)
    {
        _storeViewLogic = viewLogic;
    }

    /// <summary>
    /// Function called when the user clicks in the info button
    /// </summary>
    public void OnInfoButtonPressed()
    {
        // Presses during an animator transition are ignored, so the flag cannot drift from the
        // panel's actual state.
        if (_infoButtonAnimator != null && _infoButtonAnimator.IsInTransition(0) == false)
        {
            string state = (!_isInfoDisplayed) ? "Show" : "Hide";
            _infoButtonAnimator.SetTrigger(state);
            _isInfoDisplayed = !_isInfoDisplayed;

            if(_isInfoDisplayed == true)
            {
                // Analytics records this element only when the panel opens, not when it closes.
                string infoButtonElementName = "STCR_003";
                Singleton<AnalyticsManager>.Instance.UiElement(infoButtonElementName);
            }
        }
    }

    private void OnEnable()
    {        
        // Every enable starts from the waiting state, whatever state the tile had before it was
        // disabled.
        _offerInColdownObj.SetActive(true);
        _offerLockedObj.SetActive(false);
        _offerUnlockedObj.SetActive(false);
        _offerState = StoreOfferState.NotAvailable;
        _titleKey = "Store/hardCurrency_ads_offer_title";
        _descKey =  "Store/hardCurrency_ads_offer_desc";

        _offerNameText.text = I2.Loc.ScriptLocalization.Get(_titleKey);
        _offerLockedTitleText.text = I2.Loc.ScriptLocalization.Get("Store/hardCurrency_ads_offer_disable_title");
        _offerLockedDescText.text = I2.Loc.ScriptLocalization.Get("Store/hardCurrency_ads_offer_disable_desc");
        _offerLockedTimerText.text = string.Empty;

        // Without the config, the amount and quantity keep their old values, no video is requested
        // and the tile stays in the waiting state.
        if(Singleton<InitializationManager>.Instance.SpilConfig != null)
        {
            _amount = Singleton<InitializationManager>.Instance.SpilConfig.hardCurrencyAmount;
            // The multiplication sign is drawn smaller through a rich-text size tag; for example,
            // an amount of 5 shows a small "x" followed by "5".
            _quantityValue.text = "<size=20>x</size>" + Constants.GetCultureLocalizedAmount(_amount);
            string rawDesc = I2.Loc.ScriptLocalization.Get(_descKey);
            // The description's {0} placeholder is replaced with the culture-formatted reward
            // amount.
            _offerDescriptionText.text = rawDesc.Replace("{0}", Constants.GetCultureLocalizedAmount(_amount));
            _offerPriceText.text = I2.Loc.ScriptLocalization.Get("Store/hardCurrency_ads_offer_cost");
            Singleton<ProfileManager>.Instance.LocalProfileData.CurrentVideoCountLog();
            // The answer arrives asynchronously through OnAdAvailable or OnAdNotAvailable.
            Spil.Instance.RequestRewardVideo();
        }
        else
        {
            GameLog.LogError("[StoreAdsOfferLogic] There was an error in the initialization of the SpilConfig. Please check its initialization by searching for the phrase Spil GameConfig:.");
        }
    }
    
    private void OnAdAvailable(SelriNex.Unity.Base.SDK.enumAdType adType)
    {
        GameLog.Log("Video Ad Available!");
        // Availability events for other ad types leave the tile unchanged.
        if (adType == global::SelriNex.Unity.Base.SDK.enumAdType.VIDEO_FULLSCREEN)
        {
            _isVideoAvailable = Singleton<ProfileManager>.Instance.LocalProfileData.IsVideoAdAvailable();
            // A loaded video with no remaining profile allowance shows the locked panel and the
            // cooldown message.
            _offerState = _isVideoAvailable ? StoreOfferState.Buyable : StoreOfferState.NotBuyable;
            _offerInColdownObj.SetActive(false);
            _offerLockedObj.SetActive(!_isVideoAvailable);
            _offerUnlockedObj.SetActive(_isVideoAvailable);
            // The highlight is only applied when the video can be watched.
            if (_offerHighlightObj != null && _isVideoAvailable)
            {
                _offerHighlightObj.SetActive(_isHighlighted);
            }
            if (!_isVideoAvailable)
                _offerLockedDescText.text = I2.Loc.ScriptLocalization.Get("Store/hardCurrency_ads_offer_cooldown");
        }
    }

    private void OnAdNotAvailable(enumAdType adType)
    {
        GameLog.LogWarning("Video Ad Not Available!");
        _offerState = StoreOfferState.NotAvailable;
        _offerInColdownObj.SetActive(true);
        _offerLockedObj.SetActive(false);
        _offerUnlockedObj.SetActive(false);
    }

    public void OnOfferClick()
    {
        // The video is never played directly; the connection check comes first.
        StartCoroutine(CheckNetworkConnectionRoutine());
    }

    /// <summary>
    /// Checks if the server is connected by sending a test request
    /// </summary>
    private IEnumerator CheckNetworkConnectionRoutine()
    {
        // The loading overlay covers the connection test and is hidden afterwards in both
        // branches.
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
        yield return StartCoroutine(Singleton<WebRequestManager>.Instance.connectionTest());

        if (Singleton<WebRequestManager>.Instance.ServerIsOffline)
        {
            InternetNotConnectedPopUpModel noInternetPopUpModel = new InternetNotConnectedPopUpModel();
            noInternetPopUpModel.popUpIndex = PopUpSceneIndex.InternetNotDetectedPopUp;
            // Declining only closes the pop-up, and the user can click the offer again later.
            noInternetPopUpModel.onDeclineAction = () => Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
            Singleton<PopUpManager>.Instance.ShowPopUp(noInternetPopUpModel);
        }
        else
        {
            ShowRewardedVideo();
        }

        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
    }

    private void ShowRewardedVideo()
    {
        // Marks this tile as the one that started playback, so AdFinished only grants the reward
        // to the initiating tile.
        _isWaitingForVideo = true;

        Spil.Instance.PlayVideo();
    }

    private void AdOpened()
    {
        // The overlay stays up while the ad runs and is hidden again in each branch of AdFinished.
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
    }

    private void AdFinished(SelriNex.Unity.Base.SDK.SpilAdFinishedResponse response)
    {
        AnalyticsManager.VideoAdIdentifier identifier = AnalyticsManager.VideoAdIdentifier.store;
        AnalyticsManager.VideoAdState state = AnalyticsManager.VideoAdState.didClose;
        // The flag is read and cleared before branching, so a second finish event for the same
        // video cannot reward twice.
        bool startedByOffer = _isWaitingForVideo;
        _isWaitingForVideo = false;
        if (startedByOffer && response.GetTypeAsEnum() == enumAdType.VIDEO_FULLSCREEN)
        {
            // A reward is granted only when the video was closed normally and the response carries
            // a reward object.
            if (response.reason.Equals("close") && response.reward!=null)
            {
                state = AnalyticsManager.VideoAdState.didDisplay;
                // Gives the amount read in OnEnable, while analytics below reports the config's
                // current value.
                Singleton<SlotManager>.Instance.giveCurrency(_amount, CurrencyTypes.HardCurrency, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Collection, Constants.SLOT_STORE, true, Constants.REASON_REWARD_VIDEO);
                _storeViewLogic.ContentLogic.SceneController.PlayUiVfx(GetComponent<RectTransform>(), VFXManager.UIVfXAttractor.AttractorType.HardCurrency, false);
                Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
                Singleton<AnalyticsManager>.Instance.GeneralVideoAd(identifier, state, Singleton<InitializationManager>.Instance.SpilConfig.hardCurrencyAmount, "Store");

                // Records this viewing in the profile, then re-checks whether further videos are
                // still allowed.
                Singleton<ProfileManager>.Instance.LocalProfileData.SaveVideoAdsInstance();
                _isVideoAvailable = Singleton<ProfileManager>.Instance.LocalProfileData.IsVideoAdAvailable();
                if (!_isVideoAvailable)
                {
                    _offerInColdownObj.SetActive(true);
                    _offerLockedObj.SetActive(false);
                    _offerUnlockedObj.SetActive(false);
                    _offerLockedDescText.text = I2.Loc.ScriptLocalization.Get("Store/hardCurrency_ads_offer_cooldown");
                }
            }
            else
            {
                GameLog.LogError("Video reward was null!! reason: "+response.reason);
                // A normal close without a reward is logged as not loaded; any other reason counts
                // as an error, with -1 as the amount.
                state = response.reason.Equals("close") ? AnalyticsManager.VideoAdState.didNotLoad : AnalyticsManager.VideoAdState.didError;
                Singleton<AnalyticsManager>.Instance.GeneralVideoAd(identifier, state, -1, "Store");
                Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
            }
        }
        else
        {
            // Also reached for finish events of videos this tile did not start.
            GameLog.LogError("Response not the correct type: " + response.reason);
            Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
        }
        // Whatever the outcome, a new video is requested and the tile returns to the waiting panel
        // until the SDK answers.
        Singleton<ProfileManager>.Instance.LocalProfileData.CurrentVideoCountLog();
        Spil.Instance.RequestRewardVideo();

        _offerInColdownObj.SetActive(true);
        _offerLockedObj.SetActive(false);
        _offerUnlockedObj.SetActive(false);
    }

    private void Update()
    {
        // Nothing is polled while waiting for the SDK to report a video.
        if(_offerState == StoreOfferState.NotAvailable)
        {
            return;
        }
        
        if(!_isVideoAvailable)
        {
            System.DateTime cooldown = Singleton<ProfileManager>.Instance.LocalProfileData.GetVideoAdsCooldown();
            // A DateTime with zero ticks means the profile cooldown has elapsed, so the tile
            // unlocks and becomes Buyable without a new SDK event.
            if (cooldown.Ticks == 0)
            {
                _isVideoAvailable = true;
                _offerInColdownObj.SetActive(false);
                _offerLockedObj.SetActive(false);
                _offerUnlockedObj.SetActive(true);
                if (_offerHighlightObj != null)
                {
                    _offerHighlightObj.SetActive(_isHighlighted);
                }
                _offerState = StoreOfferState.Buyable;
            }
            else
            {
                // The remaining time is shown from the DateTime's clock parts; for example, 1
                // hour, 5 minutes and 9 seconds appear as "01:05:09".
                _offerLockedTimerText.text = string.Format("{0}:{1}:{2}", cooldown.Hour.ToString("D2"), cooldown.Minute.ToString("D2"), cooldown.Second.ToString("D2"));
            }
        }
        
    }

    private void OnDestroy()
    {
        // Removes the handlers subscribed in Awake so the SDK's singleton no longer calls into
        // this destroyed tile.
        SelriNex.Unity.Spil.Instance.OnAdAvailable -= OnAdAvailable;
        SelriNex.Unity.Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
        SelriNex.Unity.Spil.Instance.OnAdStarted -= AdOpened;
        SelriNex.Unity.Spil.Instance.OnAdFinished -= AdFinished;
    }
}
