/*
 * Connects the game to the Facebook SDK for login, profile lookup, app invites, feed sharing of a
 * mission score and a timed popup asking the player to like a page. Actions that need a session
 * (liking, sharing) first call OnLoginClick when no one is logged in and pass the real work as the
 * callback to run after a successful login. ProfileCallback stores the Facebook id in _playerID,
 * which later feeds the analytics calls. The like popup is driven by timer and acceptance flags
 * kept in the local profile data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using I2.Loc;

public class FacebookManager : Singleton<FacebookManager> {

	[Header ("Like Pop Up")]
	[SerializeField]
	private string _facebookLikeWebsite = "fb://page/000000000000000";

	/// <summary>
	/// Null until ProfileCallback succeeds; read by FeedCallback for the share analytics event.
	/// </summary>
	private string _playerID;

	/// <summary>
	/// The TermsPopup fields hold localization term keys and are handed as keys to the like popup
	/// model in displayLikePopUp, not translated here.
	/// </summary>
	[TermsPopup]
	[SerializeField]
	private string _facebookLikeAcceptText;
	[TermsPopup]
	[SerializeField]
	private string _facebookLikeDeniedText;
	[TermsPopup]
	[SerializeField]
	private string _facebookLikeTitleText;
	[TermsPopup]
	[SerializeField]
	private string _facebookLikeSecondaryTitleText;
	[TermsPopup]
	[SerializeField]
	private string _facebookLikeDescriptionText;

	/// <summary>
	/// Term keys for the popup that AuthCallback shows when the login result carries an error.
	/// </summary>
	private const string c_popUpFBConnectionErrorAcceptTextKey = "General/Message_Confirm";
	private const string c_popUpFBConnectionErrorTitleKey = "General/Message_Warning";
	private const string c_popUpFBConnectionErrorSecondTitleKey = "General/Connection_Error";
	private const string c_popUpFBConnectionErrorDesc = "General/Connection_Error_Subtitle";

	[Header ("Sharing Results Pop Up")]
	[SerializeField]
	private string _shareLink = "http://share.example/OperateNowShare ";
	[SerializeField]
	private string _shareImagePoor = "https://assets.example/FB_assets/fb_sharing_poor.jpg";
	[SerializeField]
	private string _shareImageAverage = "https://assets.example/FB_assets/fb_sharing_average.jpg";
	[SerializeField]
	private string _shareImageGreat = "https://assets.example/FB_assets/fb_sharing_great.jpg";

	/// <summary>
	/// The link and score texts are resolved with ScriptLocalization.Get only when
	/// ShareProperResultMessage builds the post.
	/// </summary>
	[TermsPopup]
	[SerializeField]
	private string _linkNameText;

	[TermsPopup]
	[SerializeField]
	private string _linkCaptionText;

	[TermsPopup]
	[SerializeField]
	private string _linkDescriptionText;

	[TermsPopup]
	[SerializeField]
	private string _sharelinkLowScoreText;
	[TermsPopup]
	[SerializeField]
	private string _sharelinkMediumScoreText;
	[TermsPopup]
	[SerializeField]
	private string _sharelinkHighScoreText;


	// init the Facebook Unity SDK
	public void Init()
	{
		// Calling FB.Init twice is avoided; a later call only records another app activation.
		if(!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}
		
	private void InitCallback ()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
		} else {
			GameLog.LogError ("Failed to Initialize the Facebook SDK");
		} 
	}

	/// <summary>
	/// The SDK reports when its own UI hides the game; the loading overlay covers the game while it
	/// is hidden.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
		} else {
			Singleton<InitializationManager>.Instance.HideServerLoadingOverlay ();
		}
	}

	/// <summary>
	/// The first-login flag is written to the profile before the request, whatever the login
	/// outcome turns out to be.
	/// </summary>
	public void OnLoginClick(Action onLoginAction = null) {

		Singleton<ProfileManager>.Instance.LocalProfileData.SetFirstFacebookLogin ();

		var perms = new List<string>(){
			"public_profile",
			"email",
			"user_friends"
		};

		FB.LogInWithReadPermissions (perms, (result) => {
			AuthCallback(result, onLoginAction);
		});
	}

	/// <summary>
	/// An error does not return early: the popup is shown and the logged-in check still runs, so a
	/// failed login also logs the cancellation warning.
	/// </summary>
	void AuthCallback(ILoginResult result, Action OnSuccessFullLogin) {
		if (!string.IsNullOrEmpty(result.Error))
		{
			SmallPopUpModel errorFBConnectionPopUpModel = new SmallPopUpModel
			{
				popUpIndex = PopUpSceneIndex.BaseSmallPopUp,
				onAcceptAction = Singleton<PopUpManager>.Instance.CloseCurrentPopUp,
				buttonAcceptTextKey = c_popUpFBConnectionErrorAcceptTextKey,
				secondaryTitleKey = c_popUpFBConnectionErrorSecondTitleKey,
				titleTextKey = c_popUpFBConnectionErrorTitleKey,
				descriptionTextKey = c_popUpFBConnectionErrorDesc,
			};
			Singleton<PopUpManager>.Instance.ShowPopUp (errorFBConnectionPopUpModel);
		}
		if (FB.IsLoggedIn) {
			AccessToken aToken = AccessToken.CurrentAccessToken;
			GameLog.Log (aToken.UserId);
			foreach(string perm in aToken.Permissions) {
				GameLog.Log (perm);
			}

			// The profile request is asynchronous and the success callback runs right after it is
			// sent, so _playerID may not be set yet when that callback runs.
			FB.API ("me?fields=id,gender", HttpMethod.GET, ProfileCallback);
			if (OnSuccessFullLogin != null) {
				OnSuccessFullLogin ();
			}
		} 
		else {
			GameLog.LogWarning ("User cancelled login");
		}
	}

	void ProfileCallback(IResult result){
		if(!string.IsNullOrEmpty(result.Error)){
			GameLog.Log("Profile Callback: Error - " + result.Error);
		}
		else if(result.Cancelled){
			GameLog.Log("Profile Callback: Cancelled - " + result.RawResult);
		}
		else if(!string.IsNullOrEmpty(result.RawResult)){
			GameLog.Log ("Profile Callback: Success - " + result.RawResult);
				// The "as string" casts give null when the field is not a string.
				_playerID = result.ResultDictionary ["id"] as string;
				string gender = result.ResultDictionary["gender"] as string;
				Singleton<AnalyticsManager>.Instance.PlayerFBLoggedIn(_playerID);
		}
		else {
			GameLog.Log ("Profile Callback: Empty Response (2)");		
		}
	}

	public void OnAppInviteClick(){
		FB.Mobile.AppInvite(
			new Uri("https://fb.me/000000000000000"),
			new Uri("http://www.argospetinsurance.co.uk/assets/uploads/2016/03/Obese-cat-1.jpg"),
			AppInviteCallback
		);
	}

	/// <summary>
	/// Errors and cancellations are only logged; the invite has no other effect on game state.
	/// </summary>
	void AppInviteCallback (IAppInviteResult result) {
		if (result.Error != null) {
			GameLog.LogError (result.Error.ToString ());
			return;
		}

		if (result.Cancelled) {
			GameLog.LogWarning ("Invitation was cancelled!");
			return;
		}

		GameLog.Log ("Invite successful! " + result.RawResult.ToString ());
	}

    /// <summary>
    /// Needs a session, so when logged out the page opens only after AuthCallback sees a successful
    /// login.
    /// </summary>
    public void OnFacebookLike()
    {
		if(!FB.IsLoggedIn){
			OnLoginClick(() => {
				Application.OpenURL(_facebookLikeWebsite);
			});
		}
		else{
			Application.OpenURL(_facebookLikeWebsite);
		}
    }


	/// <summary>
	/// normalizedScore is forwarded untouched; onSuccess reaches ShareProperResultMessage through
	/// the login callback when a login is needed first.
	/// </summary>
	public void OnShareOperationResults(float normalizedScore, Action onSuccess = null){
		if (!FB.IsLoggedIn) {
			OnLoginClick (() => {
				ShareProperResultMessage(normalizedScore, onSuccess);
			});
		} else {
			ShareProperResultMessage(normalizedScore, onSuccess);
		}
	}

	/// <summary>
	/// Picks the tier by inclusive upper bounds: 0.33 gives low, 0.5 gives medium, 0.7 gives high;
	/// values below 0 fall in low and above 1 in high.
	/// </summary>
	private void ShareProperResultMessage(float normalizedScore, Action onSuccess){
		string resultText;
		string imgURL;
		if (normalizedScore <= 0.33f) {
			resultText = ScriptLocalization.Get(_sharelinkLowScoreText);
			imgURL = _shareImagePoor;
		} 
		else if (normalizedScore <= 0.66f) {
			resultText = ScriptLocalization.Get(_sharelinkMediumScoreText);
			imgURL = _shareImageAverage;
		} 
		else {
			resultText = ScriptLocalization.Get(_sharelinkHighScoreText);
			imgURL = _shareImageGreat;
		}

		// The post description is the tier text and the localized link description joined by a
		// comma, for example "tier text,description text".
		FB.FeedShare(
			string.Empty, 
			new Uri(_shareLink),
			ScriptLocalization.Get(_linkNameText), 
			ScriptLocalization.Get(_linkCaptionText), 
			resultText + ","+ ScriptLocalization.Get(_linkDescriptionText),
			new Uri(imgURL),
			string.Empty,
			(IShareResult shareResult) => {
				// onSuccess runs before FeedCallback only for share results without an error or a
				// cancellation.
				if (onSuccess != null && shareResult.Error == null && !shareResult.Cancelled) {
					onSuccess();
				}
				FeedCallback(shareResult);
			}
		); 
	}
	public void OnFeedShareClick(){
		FB.FeedShare(
			string.Empty, 
			new Uri("http://giphy.com/gifs/zyin7TYoGmLAs"),
			"Ron Swanson", 
			"Bacon", 
			"asd", 
			new Uri("http://www.argospetinsurance.co.uk/assets/uploads/2016/03/Obese-cat-1.jpg"),
			string.Empty,
			FeedCallback
		); 
	}

	/// <summary>
	/// The share analytics event fires only when the result has no error and was not cancelled, the
	/// same condition ShareProperResultMessage uses for onSuccess.
	/// </summary>
	void FeedCallback(IShareResult result) {
		if (result.Error != null) {
			GameLog.LogError (result.Error.ToString ());
			return;
		}

		if (result.Cancelled) {
			GameLog.LogWarning ("Sharing was cancelled!");
			return;
		}

		GameLog.Log ("FeedShare done " + result.RawResult.ToString ());
		Singleton<AnalyticsManager>.Instance.PlayerFBShared (_playerID);
	}

	public void Logout() {
		FB.LogOut ();
	}

	/// <summary>
	/// Only starts the wait stored in the profile; OnCheckDisplayLikePopUp later compares it with
	/// the current time.
	/// </summary>
	public void StartLikePopUpTimer () {
		Singleton<ProfileManager>.Instance.LocalProfileData.StartWaitForFacebookLikePopUp ();
	}

	/// <summary>
	/// Shows the popup once the stored start lapse is at or before the current time: a lapse of
	/// 12:00 checked at 12:05 gives a negative difference, so the popup shows; it never shows after
	/// acceptance or before the timer is started.
	/// </summary>
	public void OnCheckDisplayLikePopUp () {
		if (!Singleton<ProfileManager>.Instance.LocalProfileData.FacebookLikePopupAccepted &&
		   Singleton<ProfileManager>.Instance.LocalProfileData.FacebookLikePopupTimerStarted) {

			if ((Singleton<ProfileManager>.Instance.LocalProfileData.getFacebookLikePopupStartLapse () - Singleton<TimeManager>.Instance.CurrentTime).Ticks <= 0) {
				displayLikePopUp();
			}
		}
	}
	/// <summary>
	/// Accepting marks the popup as accepted so later checks skip it, while declining restarts the
	/// profile wait and closes the popup.
	/// </summary>
	public void displayLikePopUp () {
		FacebookLikePopUpModel model = new FacebookLikePopUpModel ();
		model.onAcceptAction = () => {
			OnFacebookLike ();
			Singleton<ProfileManager>.Instance.LocalProfileData.MarkFacebookLikePopUpAsAccepted ();
		};
		model.onDeclineAction = () => {
			Singleton<ProfileManager>.Instance.LocalProfileData.ResetWaitforFacebookLikePopUp ();
			Singleton<PopUpManager>.Instance.CloseCurrentPopUp ();
		};
		model.buttonAcceptTextKey = _facebookLikeAcceptText;
		model.buttonDeniedTextKey = _facebookLikeDeniedText;
		model.titleTextKey = _facebookLikeTitleText;
		model.secondaryTitleKey = _facebookLikeSecondaryTitleText;
		model.descriptionTextKey = _facebookLikeDescriptionText;
		Singleton<PopUpManager>.Instance.ShowPopUp (model);
	}
}
