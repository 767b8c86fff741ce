/*
 * Runs a mission's narrative as an additive scene over the hospital view. InitSequence copies the
 * model's entries and hides the hospital HUD. InitializePrefabs then loads and dresses one
 * background object per non-null entry, and the first slide is shown. Each next press goes through
 * NextNarrativeLogic to ActivateNextNarrativeElement, which steps through the current object's
 * dialog lines before moving to the next object. On the final line the call-to-action button
 * appears. CallToActionLogic reports timing and may open a naming pop-up; OnPlayerAdvanceNarrative
 * then plays a video snippet or fires the mission's call to action or reward. OnDestroy restores
 * the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using SelriNex.Unity;
using UnityEngine;

public class MissionNarrrativeSceneController : SceneController
{
	#region Fields

	[SerializeField]
	private Transform _narrativeContainer;
	[SerializeField]
	private Camera _narrativeCamera;
	[SerializeField]
	private NarrativeUiLogic _uiLogic;
	/// <summary>
	/// The six TermsPopup strings are localization term keys, passed as they are into the naming
	/// pop-up models.
	/// </summary>
	[TermsPopup]
	[SerializeField]
	private string _playerNameTitleText;
	[TermsPopup]
	[SerializeField]
	private string _playerNameAcceptText;
	[TermsPopup]
	[SerializeField]
	private string _defaultPlayerNameText;
	[TermsPopup]
	[SerializeField]
	private string _playerHospitalTitleText;
	[TermsPopup]
	[SerializeField]
	private string _playerHospitalAcceptText;
	[TermsPopup]
	[SerializeField]
	private string _defaultHospitalNameText;

	/// <summary>
	/// _sceneModel cast to the narrative model type; every later step reads entries, mission data
	/// and flags from it.
	/// </summary>
	private MissionNarrativeSceneModel _narrativeModel;
	/// <summary>
	/// Keeps null entries, while _narrativeDataObjects gets one item only per non-null entry, so
	/// the two lists' indices differ once an entry is null.
	/// </summary>
	private List<NarrativeDataEntriesData> _narrativeDataList = new List<NarrativeDataEntriesData>();
	private List<NarrativeObjectLogic> _narrativeDataObjects = new List<NarrativeObjectLogic>();

	private AssetLoaderAsyncOperation _loader;

	/// <summary>
	/// -1 means nothing is shown yet; ActivateNextNarrativeElement increments before indexing, so
	/// the first activation uses index 0.
	/// </summary>
	private int _narrativeCurrentIdx = -1;
	private NarrativeObjectLogic _currentNarrativeLogic;

	private HospitalMainViewController _hospitalController;
	private DateTime _narrativeStartTime;
	/// <summary>
	/// Incremented on every ActivateNextNarrativeElement call, so it equals the number of dialog
	/// lines shown; CallToActionLogic divides the elapsed time by it.
	/// </summary>
	private int _totalSlides;

	/// <summary>
	/// Thresholds in seconds for the average time per slide: above _timePerSlideIdle the rushed
	/// signal is 2, above _timePerSlideNoRush it is 1, otherwise 0.
	/// </summary>
	[SerializeField]
	private float _timePerSlideNoRush = 2f;
	[SerializeField]
	private float _timePerSlideIdle = 60f;
	/// <summary>
	/// Stays MinValue unless the analytics check at the end of InitSequence passes.
	/// </summary>
	private DateTime _tutorialStepStartTime = DateTime.MinValue;
	#endregion

	#region gs
	public MissionNarrativeSceneModel NarrativeModel
	{
		get
		{
			return _narrativeModel;
		}
	}
	#endregion

	#region SceneController implementation

	/// <summary>
	/// Runs its body once, guarded by _isInitialized. Prefabs must finish loading before the first
	/// slide is activated, and the loading screen is only removed after that.
	/// </summary>
	public override IEnumerator InitSequence(SceneModel model)
	{
		if (!_isInitialized)
		{	//INIT DATA

			// Disable camera of last scene
			Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

			// To be able to use this scene individually
			if (model == null)
			{
				// The debug model holds every entry of NarrativeDataMap, in the map's enumeration
				// order, with a Watch call to action.
				MissionNarrativeSceneModel debugModel = new MissionNarrativeSceneModel();
				debugModel.narrativeDataArray = new NarrativeDataEntriesData[Singleton<DataManager>.Instance.NarrativeDataMap.Values.Count];
				debugModel.callToActionType = CallToActionType.Watch;
				Singleton<DataManager>.Instance.NarrativeDataMap.Values.CopyTo(debugModel.narrativeDataArray, 0);
				model = debugModel;
			}

			_sceneModel = model;
			_narrativeModel = _sceneModel as MissionNarrativeSceneModel;

			// INIT COMPONENTS
			_loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
			_uiLogic.Init(this);

			// The scene that was current when this one loaded is expected to be the hospital view;
			// if it is not, the HUD steps here and at the end of init are skipped.
			_hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;

			if (_hospitalController == null)
			{
				GameLog.LogWarning("Cannot retrieve the hospital scene controller!! UI logic will not be available");
			}
			else
			{
				_hospitalController.PlayerHudLogic.gameObject.SetActive(false);
				_hospitalController.DepartmentGroupLogic.gameObject.SetActive(false);
				_hospitalController.HudLogic.SetButtonGroupActivation(false, false, false);
				_hospitalController.GodVoiceControlerLogic.showGodVoices(false);
			}

			//SET NARRATIVE DATA
			_narrativeDataList.AddRange(_narrativeModel.narrativeDataArray);

			// Null entries get a placeholder in the log because InitializePrefabs skips them.
			String narrsToShow = "Narratives to show: ";
			foreach (var narrative in _narrativeDataList)
			{
				if (narrative != null)
				{
					narrsToShow = narrsToShow + narrative.Entryid + ", ";
				}
				else
				{
					narrsToShow = narrsToShow + "EntryId NOT FOUND, ";
				}

			}

			GameLog.Log(narrsToShow);

			// INIT PREFABS
			yield return StartCoroutine(InitializePrefabs());

			// ACTIVATE FIRST ELEMENT
			if (_narrativeDataObjects.Count > 0)
			{
				yield return new WaitForEndOfFrame();
				// Taken after prefab loading and an end-of-frame wait, so loading time is not
				// counted in the narrative duration.
				_narrativeStartTime = Singleton<TimeManager>.Instance.CurrentTime;
				_totalSlides = 0;

				ActivateNextNarrativeElement();
				// Covers a narrative whose first object is also the last and has one line: that
				// line is already consumed, so the call-to-action button shows at once.
				if ((_narrativeCurrentIdx == (_narrativeDataObjects.Count - 1))
					&& !_currentNarrativeLogic.IsAnyDialogLeft())
				{
					_uiLogic.SetNextDialogActivation(false);
					_uiLogic.SetCallToActionButtonActivation(_narrativeModel.callToActionType);
				}
			}

			// ACTIVATE HUD AT THE END
			if (_hospitalController != null)
			{
				// Edit mode is left before the HUD buttons are reset for the narrative.
				if (_hospitalController.IsInEditMode)
				{
					_hospitalController.ToggleEditMode();
				}
				_hospitalController.HudLogic.SetButtonGroupActivation(false, false, false);
				_hospitalController.HudLogic.SwitchNarrativeButton(true);
				Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);
			}

			_uiLogic.LoadingScreenOff();

			// Zooms out only when no listed mission asks for camera focus.
			if (_hospitalController != null && !Singleton<MissionManager>.Instance.CheckInListMissionsForCameraFocus())
			{
				// ForceCameraPosition to be as normal hospital view
				_hospitalController.GridLogic.ZoomOutInstantly();
			}

			if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
			{
				// Measure how long did last step take.
				_tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
			}

			_isInitialized = true;
		}
		yield break;
	}

	/// <summary>
	/// Input is deactivated here and reactivated in OnDispose, so the two must stay paired.
	/// </summary>
	public override IEnumerator OnPostLoading()
	{
		Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.NarrativeScreen);
		Singleton<InputManager>.Instance.DeactivateInput(true);
		return base.OnPostLoading();
	}

	public override IEnumerator OnDispose()
	{
		Singleton<InputManager>.Instance.ActivateInput();
		return base.OnDispose();
	}

	#endregion

	#region Private Logic
	/// <summary>
	/// Handles entries one at a time in list order, so objects are appended in the same order as
	/// the non-null entries. The shared _loader is reinitialized per entry by background type and
	/// polled each frame until done. The object is then parented, given its data and images,
	/// hidden, and its music is loaded before the next entry starts.
	/// </summary>
	private IEnumerator InitializePrefabs()
	{
		foreach (NarrativeDataEntriesData data in _narrativeDataList)
		{
			if (data == null)
			{
				GameLog.LogError("NarrativeDataEntry has an error in the configuration. Please check the narratives for mission " + _narrativeModel.missionId);
				continue;
			}
			// Load object
			switch (data.NARRATIVEBACKGOUNDTYPE)
			{
				case NarrativeBackgoundType.Hallway:      _loader.Init("Narrative/NarrativeHallwayObj", "None", true);      break;
				case NarrativeBackgoundType.Surgery:      _loader.Init("Narrative/NarrativeSurgeryObj", "None", true);      break;
				case NarrativeBackgoundType.Ward:         _loader.Init("Narrative/NarrativeWardObj", "None", true);         break;
				case NarrativeBackgoundType.SurgeryDark:  _loader.Init("Narrative/NarrativeSurgeryDarkObj", "None", true);  break;
				case NarrativeBackgoundType.Hospice:      _loader.Init("Narrative/NarrativeHospiceObj", "None", true);      break;
			}

			while (!_loader.IsDone)
			{
				yield return null;
			}

			GameObject narrativeObj = Instantiate(_loader.LoadedObject, Vector3.zero, Quaternion.identity) as GameObject;

			yield return new WaitForEndOfFrame();

			// Parented first, then the local transform is reset so the object sits at the
			// container origin with unit scale and no rotation.
			narrativeObj.transform.parent = _narrativeContainer;
			narrativeObj.transform.localPosition = Vector3.zero;
			narrativeObj.transform.localScale = Vector3.one;
			narrativeObj.transform.localRotation = Quaternion.identity;

			NarrativeObjectLogic logic = narrativeObj.GetComponent<NarrativeObjectLogic>();
			logic.SetData(data);

			// Normal and Dark moods use a body image only and keep faceAsset at "none". Every
			// other mood pairs the normal body with a face overlay; for example Happy gives
			// Normalmoodasset as body and Happymoodasset as face. If the character is missing from
			// the map, imageAsset stays empty and the path is the bare folder prefix.
			string imageAsset = string.Empty;
			string faceAsset = "none";
			NarrativeCharactersAssetsData characterAssetData;
			if (Singleton<DataManager>.Instance.NarrativeCharacterAssetMap.TryGetValue(data.NARRATIVECHARACTERS, out characterAssetData))
			{
				switch (data.NARRATIVECHARACTERMOOD)
				{
					case NarrativeCharacterMood.Normal:
					{
						imageAsset = characterAssetData.Normalmoodasset; break;
					}
					case NarrativeCharacterMood.Happy:
					{
						imageAsset = characterAssetData.Normalmoodasset;
						faceAsset = characterAssetData.Happymoodasset; break;
					}
					case NarrativeCharacterMood.Angry:
					{
						imageAsset = characterAssetData.Normalmoodasset;
						faceAsset = characterAssetData.Angrymoodasset; break;
					}
					case NarrativeCharacterMood.Sad:
					{
						imageAsset = characterAssetData.Normalmoodasset;
						faceAsset = characterAssetData.Sadmoodasset; break;
					}
					case NarrativeCharacterMood.Surprised:
					{
						imageAsset = characterAssetData.Normalmoodasset;
						faceAsset = characterAssetData.Surprisedmoodasset; break;
					}
					case NarrativeCharacterMood.Dark:
					{
						imageAsset = characterAssetData.Darkmoodasset; break;
					}
					case NarrativeCharacterMood.Depressed:
					{
							imageAsset = characterAssetData.Normalmoodasset;
							faceAsset = characterAssetData.Depressedmoodasset;
							break;
					}
				}
				logic.SetCharacterLocKeyName(characterAssetData.Namelocalizedkey);
			}
			// GetCharacterImage also disables the body image on the unused side.
			_loader.LoadAssetIntoImage(logic.GetCharacterImage(), "Narrative/CharactersV2/" +imageAsset, "None");

			if (!faceAsset.Equals("none"))
			{
				// The face uses its own loader component so the shared _loader, polled below,
				// stays on the body image; the face load is not awaited.
				AssetLoaderAsyncOperation faceLoader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
				faceLoader.LoadAssetIntoImage(logic.GetFaceImage(), "Narrative/CharactersV2/" + faceAsset, "None");
			}
			else
			{
				// GetFaceImage already disabled the other side's face, so with this call neither
				// face image is shown.
				logic.GetFaceImage().enabled = false;
			}

			while (!_loader.IsDone)
			{
				yield return null;
			}

			_narrativeDataObjects.Add(logic);
			// Objects are stored inactive; only ActivateNextNarrativeElement turns one on.
			logic.gameObject.SetActive(false);

			yield return StartCoroutine(Singleton<AudioManager>.Instance.LoadMusicForNarrative(data.AUDIOEVENTSTYPE));
		}
	}

	/// <summary>
	/// If the current object still has a key, only the text changes and the method returns.
	/// Otherwise the object is hidden and the next one is attached to the camera and shown with its
	/// first line. Callers must not call it after the last object's lines are used up, since the
	/// index would run past the list. That is why the next button is turned off then. Trace: A with
	/// two keys, B with one gives A[0], A[1], then B[0], with _totalSlides at 3.
	/// </summary>
	public void ActivateNextNarrativeElement()
	{
		_totalSlides++;
		if (_currentNarrativeLogic != null)
		{
			string locKey = _currentNarrativeLogic.GetNextLocalizationKey();
			string characterNameKey = _currentNarrativeLogic.GetCharacterLocKeyName();

			if (string.IsNullOrEmpty(locKey))
			{
                _currentNarrativeLogic.gameObject.SetActive(false);
			}
			else
			{
				_uiLogic.ChangeDialogText(locKey, characterNameKey);
				return;
			}
		}

		_narrativeCurrentIdx++;
		_currentNarrativeLogic = _narrativeDataObjects[_narrativeCurrentIdx];
		// The camera is parented to the side-specific pivot, reset, turned 180 degrees about Y,
		// and given the object's field of view.
		_narrativeCamera.transform.SetParent(_currentNarrativeLogic.GetCameraPivot());
		_narrativeCamera.transform.localPosition = Vector3.zero;
		_narrativeCamera.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		_narrativeCamera.fieldOfView = _currentNarrativeLogic.GetTargetFov();
		_uiLogic.SetNextDialogActivation(true);
		_uiLogic.ChangeDialogText(_currentNarrativeLogic.GetNextLocalizationKey(), _currentNarrativeLogic.GetCharacterLocKeyName());
		_currentNarrativeLogic.gameObject.SetActive(true);
		_currentNarrativeLogic.PlayAnimation();
	}

	/// <summary>
	/// True only when the general data entry names this narrative ID and the profile has no player
	/// name yet; false when the entry is absent.
	/// </summary>
	protected bool CheckNarrativeRequiresPlayerNamingPopUp(string narrativeID)
	{
		GeneralDataData Data;
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FTUECharacterNameNarrativeIDx, out Data))
		{
			return Data.Stringvalue == narrativeID && String.IsNullOrEmpty(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerName);
		}
		return false;
	}

	/// <summary>
	/// Same rule as the player check, but for the hospital-name entry and the profile's hospital
	/// name.
	/// </summary>
	protected bool CheckNarrativeRequiresHospitalNamingPopUp(string narrativeID)
	{
		GeneralDataData Data;
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.FTUEHospitalNameNarrativeIDx, out Data))
		{
			return Data.Stringvalue == narrativeID && String.IsNullOrEmpty(Singleton<ProfileManager>.Instance.LocalProfileData.HospitalName);
		}
		return false;
	}

	#endregion

	#region Methods calls from UI Logic

	public void NextNarrativeLogic()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A);

		ActivateNextNarrativeElement();

		// Checked after advancing: on the last object with no line left, the next button is
		// replaced by the call-to-action button.
		if ((_narrativeCurrentIdx == (_narrativeDataObjects.Count - 1))
			&& !_currentNarrativeLogic.IsAnyDialogLeft())
		{
			_uiLogic.SetNextDialogActivation(false);
			_uiLogic.SetCallToActionButtonActivation(_narrativeModel.callToActionType);
		}
	}

	/// <summary>
	/// Example: 30 seconds over 10 slides gives 3 seconds per slide, which with the defaults of 2
	/// and 60 gives signal 1. The analytics entry ID is the first entry's, or "missing" for an
	/// empty array.
	/// </summary>
	public void CallToActionLogic()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A);
		DateTime currentTime = Singleton<TimeManager>.Instance.CurrentTime;
		TimeSpan narrativeDuration = currentTime - _narrativeStartTime;
		float timeSpent = (float)narrativeDuration.TotalSeconds;
		float timePerSlide = timeSpent / _totalSlides;
		int signalRushed = 0;
		if (timePerSlide > _timePerSlideIdle)
		{
			signalRushed = 2;
		}
		else if (timePerSlide > _timePerSlideNoRush)
		{
			signalRushed = 1;
		}
		string entryID = _narrativeModel.narrativeDataArray.Length > 0 ? _narrativeModel.narrativeDataArray[0].Entryid : "missing";
		Singleton<AnalyticsManager>.Instance.narrativeTime(_narrativeModel.missionId,
			_narrativeModel.isStartNarrative, timeSpent, _totalSlides, signalRushed, entryID);

		// The naming checks use the last shown object's entry, and the player check wins over the
		// hospital one. In either case the narrative only advances once the pop-up's accept action
		// runs.
		if (CheckNarrativeRequiresPlayerNamingPopUp(_currentNarrativeLogic.CurrentData.Entryid))
		{
			RequestPlayerNamingPopUp(OnPlayerAdvanceNarrative);
			TimeSpan dialogoTime = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
			Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil(
				"002",
				"FirstNarrative",
				"001",
				"Introduction",
				dialogoTime);
		}
		else if (CheckNarrativeRequiresHospitalNamingPopUp(_currentNarrativeLogic.CurrentData.Entryid))
		{
			RequestHospitalNamingPopUp(OnPlayerAdvanceNarrative);
			TimeSpan dialogoTime = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
			Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil(
				"007",
				"SecondNarrative",
				"006",
				"StitchScore",
				dialogoTime);
		}
		else
		{
			OnPlayerAdvanceNarrative();
		}
	}
	#endregion


	#region private methods
	/// <summary>
	/// The accept callback is what continues the narrative, so the pop-up must invoke it for the
	/// flow to go on.
	/// </summary>
	protected void RequestPlayerNamingPopUp(Action onPopUpFinish)
	{
		PlayerNamePopUpModel popUpModel = new PlayerNamePopUpModel();
		popUpModel.buttonAcceptTextKey = _playerNameAcceptText;
		popUpModel.titleTextKey = _playerNameTitleText;
		popUpModel.DefaultPlayerName = _defaultPlayerNameText;
		popUpModel.onAcceptAction = onPopUpFinish;
		Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
	}

	protected void RequestHospitalNamingPopUp(Action onPopUpFinish)
	{
		HospitalNamePopUpModel popUpModel = new HospitalNamePopUpModel();
		popUpModel.sceneController = _hospitalController;
		popUpModel.buttonAcceptTextKey = _playerHospitalAcceptText;
		popUpModel.titleTextKey = _playerHospitalTitleText;
		popUpModel.DefaultHospitalName = _defaultHospitalNameText;
		// The logo is refreshed and the narrative continued before subscribing the hospital
		// controller to SDK events and requesting the daily bonus.
		popUpModel.onAcceptAction = delegate
		{
			if (_hospitalController != null)
			{
				_hospitalController.RefreshLogo();
			}
			onPopUpFinish();
			GameLog.Log("Request spil daily bonus");
			_hospitalController.suscribeToSpilSDKEvents();
			Spil.Instance.RequestDailyBonus();
		};
		Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
	}

	/// <summary>
	/// A snippet ID that is neither empty nor "NONE" closes this scene and loads the video scene,
	/// deferring the call to action until the snippet finishes. Otherwise the call to action runs
	/// now, and if it reports false nothing else has moved on, so the scene is closed here.
	/// </summary>
	protected void OnPlayerAdvanceNarrative()
	{
		string snippetID = _narrativeModel.episodeSnippetId;

		if (!String.IsNullOrEmpty(snippetID) && !String.Equals(snippetID, "NONE"))
		{
			VideoSceneModel videoModel = new VideoSceneModel();
			videoModel.episodeSnippetID = snippetID;
			videoModel.VideoToPlay = Singleton<DataManager>.Instance.GetVideofilenameFromMovieEpisodeSnippetId(snippetID);
			videoModel.IsFullEpisodeVideo = false;
			videoModel.OnSnippetFinished = () =>
			{
				triggerCalltoActionMethod();
			};
			Singleton<InitializationManager>.Instance.LoadingScreenLogic.ActivateLoadingLoop(false);
			Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.VideoScene, videoModel));
		}
		else
		{
			bool triggerCallbackMethodResult = triggerCalltoActionMethod();
			if (!triggerCallbackMethodResult)
			{
				Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			}
		}
	}
	#endregion

	#region private logic
	/// <summary>
	/// Returns true when it handed the flow to something else. A mission entry with useCallToAction
	/// goes to the mission manager; otherwise mission or passive-mission narratives go to
	/// OnNarrativeEndAction. With neither entry it returns false.
	/// </summary>
	private bool triggerCalltoActionMethod()
	{
		if (_narrativeModel.missionEntryData != null)
		{
			if (_narrativeModel.useCallToAction)
			{
				Singleton<MissionManager>.Instance.TriggerCallToActionMethod(_narrativeModel.callToActionType,
					true,
					_narrativeModel.missionEntryData.Objectiveid,
					_narrativeModel.missionEntryData);
				return true;
			}
			else
			{
				return OnNarrativeEndAction();
			}
		}
		else if (_narrativeModel.passiveMissionEntryData != null)
		{
			return OnNarrativeEndAction();
		}
		return false;
	}

	/// <summary>
	/// Returns false for start narratives and for missions without an award. An expansion mission
	/// closes the scene, then returns false if owned expansion floors already reach the configured
	/// maximum; otherwise it adds a floor and shows its tutorial. An episode-piece mission looks up
	/// the amount paired with the reward type and opens the reward pop-up.
	/// </summary>
	private bool OnNarrativeEndAction()
	{
		if (_narrativeModel.isStartNarrative)
		{
			return false;
		}
		if (_narrativeModel.missionEntryData != null && !_narrativeModel.missionEntryData.Hasaward)
		{
			return false;
		}

		if (Singleton<MissionManager>.Instance.isHospitalExpansionMission(_narrativeModel.missionEntryData))
		{
			Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			int currentExpansionAmount = 0;
			GeneralDataData generalData;
			if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MaxExpansionFloors, out generalData)
				&& Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EXPANSION_FLOOR, currentExpansionAmount) >= generalData.Intvalue)
			{
				return false;
			}
			Singleton<HospitalFloorManager>.Instance.AddExpansionFloor(true, true);
			Singleton<MissionManager>.Instance.ShowHospitalExpansionTutorial();
			return true;
		}

		int missionRewardTypeIndex = -1;
		string amount = string.Empty;

		// Reward types are stored as strings, so the enum name is compared with the array entries.
		string episodePiece = MissionRewardType.EpisodePiece.ToString();

		if (Singleton<MissionManager>.Instance.isEpisodePieceMission(_narrativeModel.missionEntryData))
		{
			// Types and amounts are parallel arrays: types ["Coins", "EpisodePiece"] with amounts
			// ["100", "X"] give index 1 and key "X" into MovieEpisodesRewardsDataMap.
			missionRewardTypeIndex = Array.IndexOf(_narrativeModel.missionEntryData.Missionrewardtype, episodePiece);
			if (missionRewardTypeIndex >= 0)
			{
				amount = _narrativeModel.missionEntryData.Missionrewardamount[missionRewardTypeIndex];
			}
		}
		else if (Singleton<PassiveMissionManager>.Instance.isEpisodePieceMission(_narrativeModel.passiveMissionEntryData))
		{
			missionRewardTypeIndex = Array.IndexOf(_narrativeModel.passiveMissionEntryData.Rewardstype, episodePiece);
			if (missionRewardTypeIndex >= 0)
			{
				amount = _narrativeModel.passiveMissionEntryData.Rewardsamount[missionRewardTypeIndex];
			}
		}

		MovieEpisodesRewardsEntriesData movieRewardData;
		if (!string.IsNullOrEmpty(amount)
			&& Singleton<DataManager>.Instance.MovieEpisodesRewardsDataMap.TryGetValue(amount, out movieRewardData))
		{
			EpisodeRewardPopUpModel popUpModel = new EpisodeRewardPopUpModel();
			popUpModel.EpisodePartId = movieRewardData.Movieepisodeid;
			Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
			Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			return true;
		}
		return false;
	}

	// special behaviour when back button pressed for android
	public override void OnBackTransition()
	{
		// A visible narrative button uses the default back behaviour. Otherwise back closes the
		// top pop-up, or offers the exit pop-up if none is open.
		if (_hospitalController.HudLogic.NarrativeButton != null &&
				_hospitalController.HudLogic.NarrativeButton.gameObject.activeSelf)
		{
			base.OnBackTransition();
		}
		else
		{
			if (!Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
			{
				_hospitalController.DisplayExitGamePopUp();
			}
			else
			{
				Singleton<PopUpManager>.Instance.CloseCurrentPopUp(true);
			}
		}
	}

	/// <summary>
	/// Undoes the HUD changes from InitSequence and stops the narrative music, checking each
	/// reference before use.
	/// </summary>
	void OnDestroy()
	{
		if (Singleton<AudioManager>.Instance != null)
		{
			Singleton<AudioManager>.Instance.StopMusicForNarrative();
		}

		if (_hospitalController != null)
		{
			if (_hospitalController.PlayerHudLogic != null)
			{
				_hospitalController.PlayerHudLogic.gameObject.SetActive(true);
			}
			if (_hospitalController.HudLogic != null)
			{
				_hospitalController.HudLogic.SetButtonGroupActivation(true, true, true);
				_hospitalController.HudLogic.SwitchNarrativeButton(false);
			}
			if (_hospitalController.GodVoiceControlerLogic != null)
			{
				_hospitalController.GodVoiceControlerLogic.showGodVoices(true);
			}
		}
	}
	#endregion

}
