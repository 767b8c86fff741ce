/*
 * Plays a full episode or a snippet video that streams from a web URL, with timed controls and a
 * countdown. InitSequence picks the episode or snippet data entry and builds the URL. It then
 * probes the URL through webFileExists and retries with the English file code. After that it loads
 * the player, waits for READY and then PLAYING, and finally shows the controls and the timer. The
 * probe passes its result back only through the shared _fileFound field. Video end, skip, player
 * errors and missing data entries all lead through OnBackTransition to OnSceneExit, which undoes
 * the playback settings and picks the next scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class VideoSceneController : SceneController
{
	[SerializeField]
	MediaPlayerCtrl _mediaPlayerController;

	[SerializeField]
	GameObject _videoControlButtonPause;
	[SerializeField]
	GameObject _videoControlButtonPlay;
	
	/// <summary>
	/// Step sizes are in milliseconds, the same unit as GetSeekPosition and GetDuration.
	/// </summary>
	[SerializeField]
	int _millisecondsToApplyOnForward = 3000;
	[SerializeField]
	int _millisecondsToApplyOnRewind = 3000;

	/// <summary>
	/// Number of seconds the controls stay fully visible before DelayedButtonsFade tweens their
	/// alpha to 0 over the fade duration.
	/// </summary>
	[SerializeField]
	float _videoButtonsDuration = 4.0f;
	[SerializeField]
	float _videoButtonsFadeDuration = 1.0f;

	VideoSceneModel _videoModel;

	/// <summary>
	/// Set to true by OnVideoFinished and to false by OnSkipButton. OnSceneExit uses it to decide
	/// whether the hospital reopens the episode collection.
	/// </summary>
	bool _watchedFullVideo;

	[SerializeField]
	CanvasGroup _canvasGroup;

	[SerializeField]
	GameObject _videoTimerContainer;
	[SerializeField]
	Image _videoTimerFillbar;
	[SerializeField]
	Text _videoTimerLabel;

	const string c_videosMainPath = "/Videos/";
	const string c_snippetsMainPath = "Snippets/";
	/// <summary>
	/// Searched as substrings of the request error text. A match counts as a missing file and is
	/// not logged as an error.
	/// </summary>
	const string c_fileAtURLForbiddenCode = "403";
	const string c_fileAtURLNotFoundCode = "404";

	/// <summary>
	/// Written by webFileExists and read only after the probing coroutine has been awaited.
	/// </summary>
	bool _fileFound;
	string _fullPathToVideo;
	float _totalVideoDurationInSeconds;
	/// <summary>
	/// Last remaining-seconds value shown. It is a ceiling, so the countdown label never rises.
	/// </summary>
	int _lastSecondRemainingValue;

	public override IEnumerator InitSequence(SceneModel model)
	{
		// The guard keeps a repeated call from loading again or subscribing the player events
		// twice.
		if(!_isInitialized)
		{
			_sceneModel = model;	

			// The "as" cast yields null for any other model type, and the next property access
			// would then throw.
			_videoModel = _sceneModel as VideoSceneModel;
			// The controls stay hidden until playback has started. They are shown again once the
			// player reports PLAYING.
			ToggleAllButtons(false);

			if(_videoModel.IsFullEpisodeVideo)
			{
				Singleton<AnalyticsManager>.Instance.UiElement("startButton_video_" + _videoModel.episodePartID);

				yield return StartCoroutine(GetEpisodeVideoPath());
			}
			else
			{
				Singleton<AnalyticsManager>.Instance.UiElement("startButton_video_" + _videoModel.episodeSnippetID);

				yield return StartCoroutine(GetSnippetVideoPath());
			}

			// No URL was confirmed, so the player is never loaded or subscribed and the coroutine
			// ends here.
			if(!_fileFound)
			{
				yield break;
			}

			GameLog.Log("playing video: " + _fullPathToVideo);
			_mediaPlayerController.Load(_fullPathToVideo);

			GameLog.Log("[VideoSceneController] video file to play " + _mediaPlayerController.m_strFileName);
			GameLog.Log("[VideoSceneController] Video Player load status " + _mediaPlayerController.GetCurrentState());

			// These handlers are subscribed after Load and removed again in OnSceneExit.
			_mediaPlayerController.OnEnd += OnVideoFinished;
			_mediaPlayerController.OnVideoError += OnError;
			
			// Play is issued only after the player reports READY. The loading screen stays up
			// until the player reports PLAYING.
			yield return new WaitUntil(() => _mediaPlayerController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY );

			GameLog.Log("[VideoSceneController] After load. Video Player Current state " + _mediaPlayerController.GetCurrentState());

			_mediaPlayerController.Play ();

			yield return new WaitUntil(() => _mediaPlayerController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING );

			GameLog.Log("[VideoSceneController] Video is going to be played, configure all the required settings for scene while video is playing.");

			// Configure scene logic while video is playing
			// First hide Loading screen
			Singleton<InitializationManager>.Instance.LoadingScreenLogic.Hide();

			Singleton<AudioManager>.Instance.StopCurrentMusic(false);
			
			// Keeps the screen awake and suspends connection checks during playback. OnSceneExit
			// restores both.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Singleton<TimeManager>.Instance.CanCheckConnection = false;
			// The video plays at full volume when music is enabled and muted otherwise.
			float volumeForVideo = Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled ? 1.0f : 0.0f;
			_mediaPlayerController.SetVolume(volumeForVideo);

			ToggleAllButtons(true);
			// Passing false shows the pause button, because the video is already playing.
			SwitchPlayPauseButtons(false);

			initTimer();

			_isInitialized = true;
		}		
		yield break;
	}

	void initTimer()
	{
		// A zero duration is only logged. The label then shows 0 and the fill bar stays empty.
		if(_totalVideoDurationInSeconds == 0)
		{
			GameLog.LogError("[VideoSceneController] _totalVideoDurationInSeconds is equal to 0. Check the configuration in the movie episode data.");
		}

		_videoTimerContainer.SetActive(true);

		// Seeds the ceiling so the first update can show the whole duration, for example 95.7
		// seconds gives 95.
		_lastSecondRemainingValue = (int) _totalVideoDurationInSeconds;

		updateVideoProgressUI();
	}

	/// <summary>
	/// Builds the URL from the base address, "game_" with the environment name lowercased in a
	/// fixed culture, the videos folder and the platform name. Snippets add their own folder. For
	/// example, pathToVideo "ep1/" and videoName "clip.mp4" end the URL with
	/// "/Snippets/ep1/clip.mp4". pathToVideo is concatenated directly, so it must end with a
	/// separator.
	/// </summary>
	string getPathToVideoFile(string pathToVideo, string videoName)
	{
		string path = "http://static.hospital-game.example/game-assets/game_"+ Singleton<InitializationManager>.Instance.CurrentEnvironment.ToString().ToLower(Constants.englishCultureInfo);
		
		path = path + c_videosMainPath + AssetBundles.Utility.GetPlatformName() + "/";

		if(!_videoModel.IsFullEpisodeVideo)
		{
			path = path + c_snippetsMainPath;
		}

		path = path + pathToVideo + videoName;

		return path;
	}

	/// <summary>
	/// Looks up the episode entry and sets the URL and the duration from it. If the probe fails it
	/// retries with the English file code and leaves the outcome in _fileFound for InitSequence.
	/// </summary>
	IEnumerator GetEpisodeVideoPath()
	{
		MovieEpisodesDataEntriesData movieData = null;

		// An unknown episode id leaves the scene at once.
		if(!Singleton<DataManager>.Instance.MovieEpisodesDataMap.TryGetValue(_videoModel.episodePartID, out movieData))
		{
			GameLog.Log("MovieEpisodesData for video id: " + _videoModel.episodePartID + " can't be found");
			OnBackTransition();
			yield break;
		}
		
		_fullPathToVideo = getPathToVideoFile(movieData.Pathtovideo, _videoModel.VideoToPlay);
		_totalVideoDurationInSeconds = movieData.Totaldurationseconds;
		
		yield return StartCoroutine(webFileExists(_fullPathToVideo));
		
		if(!_fileFound)
		{
			GameLog.Log("Video in the game language not found, play the english one");

			// Replace swaps each occurrence of the game-language code in the URL for the English
			// code, and the new URL is then probed again.
			_fullPathToVideo = _fullPathToVideo.Replace(VideoDownloadManager.GetLanguageFilenameCode(false), VideoDownloadManager.GetLanguageFilenameCode(true));

			yield return StartCoroutine(webFileExists(_fullPathToVideo));
			
			if(!_fileFound)
			{
				GameLog.Log("Video in english not found");
				// The controls are shown even though nothing will play. InitSequence then stops
				// because _fileFound is false.
				ToggleAllButtons(true);
				yield break;
			}
		}
	}

	/// <summary>
	/// Same lookup, probe and English retry as GetEpisodeVideoPath, but it uses the snippet map and
	/// the snippet id.
	/// </summary>
	IEnumerator GetSnippetVideoPath()
	{
		MovieEpisodeSnippetsDataEntriesData snippetData = null;

		if(!Singleton<DataManager>.Instance.MovieEpisodesSnippetsDataMap.TryGetValue(_videoModel.episodeSnippetID, out snippetData))
		{
			GameLog.Log("MovieEpisodesSnippetsData for video id: " + _videoModel.episodeSnippetID + " can't be found");
			OnBackTransition();
			yield break;
		}

		_fullPathToVideo = getPathToVideoFile(snippetData.Pathtovideo, _videoModel.VideoToPlay);
		_totalVideoDurationInSeconds = snippetData.Totaldurationseconds;

		yield return StartCoroutine(webFileExists(_fullPathToVideo));

		if(!_fileFound)
		{
			GameLog.Log("Video in the game language " + _videoModel.VideoToPlay + " not found, play the english one");

			_fullPathToVideo = _fullPathToVideo.Replace(VideoDownloadManager.GetLanguageFilenameCode(false), VideoDownloadManager.GetLanguageFilenameCode(true));

			yield return StartCoroutine(webFileExists(_fullPathToVideo));

			if(!_fileFound)
			{
				GameLog.Log("Video in english not found");
				ToggleAllButtons(true);
				yield break;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Every exit in this class goes through here. The base back transition runs only for snippets,
	/// from inside OnSceneExit.
	/// </summary>
	public override void OnBackTransition()
	{
		OnSceneExit();
	}

	/// <summary>
	/// Activates or deactivates the whole control canvas object, independently of its alpha.
	/// </summary>
	void ToggleAllButtons(bool enable)
	{
		_canvasGroup.gameObject.SetActive(enable);
	}

	void SwitchPlayPauseButtons(bool showPlayButton)
	{
		_videoControlButtonPlay.gameObject.SetActive(showPlayButton);
		_videoControlButtonPause.gameObject.SetActive(!showPlayButton);
	}

	/// <summary>
	/// Pauses before leaving and marks the video as not watched, so the hospital reopens the
	/// episode collection. The analytics id uses the part id or the snippet id.
	/// </summary>
	public void OnSkipButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_C);

		_mediaPlayerController.Pause();
		_watchedFullVideo = false;

		if(_videoModel.IsFullEpisodeVideo)
		{
			Singleton<AnalyticsManager>.Instance.UiElement("skipButton_" + _videoModel.episodePartID);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.UiElement("skipButton_" + _videoModel.episodeSnippetID);
		}
		Singleton<AnalyticsManager>.Instance.UiElement("EPIS_001"); // Stop Watching Video
		OnBackTransition();
	}

	/// <summary>
	/// Worked example: at 58000 ms of 60000 ms with a 3000 ms step, the target is 61000. That is
	/// not below the duration, so the video finishes and counts as fully watched.
	/// </summary>
	public void OnForwardButton()
	{
		int currentSeekPosition = _mediaPlayerController.GetSeekPosition();

		int nextSeekPosition = currentSeekPosition + _millisecondsToApplyOnForward;

		GameLog.Log("[VideoSceneController] Forward button. Current seek position:" + currentSeekPosition + " Next Seek position:" + nextSeekPosition + ". Total duration:" + _mediaPlayerController.GetDuration());

		if(nextSeekPosition < _mediaPlayerController.GetDuration())
		{
			_mediaPlayerController.SeekTo(nextSeekPosition);
		}
		else
		{
			GameLog.Log("[VideoSceneController] Reached end of video by forwarding. Force the video to finish.");
			OnVideoFinished();
		}

		GameLog.Log("[VideoSceneController] After forward. Current seek position" + _mediaPlayerController.GetSeekPosition());
	}

	/// <summary>
	/// The target goes to SeekTo as it is. At 1000 ms with a 3000 ms step it is -2000.
	/// </summary>
	public void OnRewindButton()
	{
		int currentSeekPosition = _mediaPlayerController.GetSeekPosition();

		GameLog.Log("[VideoSceneController] Rewind button. Current seek position" + currentSeekPosition);

		_mediaPlayerController.SeekTo(currentSeekPosition - _millisecondsToApplyOnRewind);

		GameLog.Log("[VideoSceneController] After rewind. Current seek position" + _mediaPlayerController.GetSeekPosition());
	}

	/// <summary>
	/// Play and pause each switch the buttons so that only the opposite action is visible.
	/// </summary>
	public void OnPlayButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_C);

		GameLog.Log("[VideoSceneController] play button");
		_mediaPlayerController.Play();
		SwitchPlayPauseButtons(false);
	}

	public void OnPauseButton()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_C);

		GameLog.Log("[VideoSceneController] Pause button");
		_mediaPlayerController.Pause();
		SwitchPlayPauseButtons(true);
	}

	/// <summary>
	/// The Escape key and the application pause and focus handlers use these state checks.
	/// </summary>
	bool CanResumeVideo()
	{
		return _mediaPlayerController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED;
	}

	bool CanPauseVideo()
	{
		return _mediaPlayerController.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
	}

	/// <summary>
	/// The forward button also calls this, so it can run while the player is still going. It always
	/// counts as a full watch.
	/// </summary>
	void OnVideoFinished()
	{
		GameLog.Log("[VideoSceneController] Video is finished. Will return to previous scene.");
		_watchedFullVideo = true;

		OnBackTransition();
	}

	/// <summary>
	/// For snippets it calls the base back transition and then the snippet callback, if one is set.
	/// For full episodes it opens the hospital, showing the collection unless the video was fully
	/// watched, and it sends the episode segment analytics only in that case.
	/// </summary>
	void OnSceneExit()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Singleton<TimeManager>.Instance.CanCheckConnection = true;
		
		_mediaPlayerController.OnEnd -= OnVideoFinished;
		_mediaPlayerController.OnVideoError -= OnError;

		if(!_videoModel.IsFullEpisodeVideo)
		{
			base.OnBackTransition();

			if(_videoModel.OnSnippetFinished != null)
			{
				_videoModel.OnSnippetFinished();
			}

			return;
		}

		var viewModel = new HospitalMainViewModel();

		if(_watchedFullVideo)
		{
			Singleton<AnalyticsManager>.Instance.GeneralEpisodeSegment(_videoModel.episodePartID);
			viewModel.ShowEpisodeCollectionOnLoad = false;
		}
		else
		{
			viewModel.ShowEpisodeCollectionOnLoad = true;
		}
		
		HospitalMainViewController.GoToHospital(viewModel);
	}

	/// <summary>
	/// Runs only after initialization has finished. Escape pauses when the player is PLAYING and
	/// resumes when it is PAUSED, and does nothing in any other state.
	/// </summary>
	public override void Update()
	{
		if(_isInitialized)
		{
			updateVideoProgressUI();

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				if(CanPauseVideo())
				{
					OnPauseButton();
				}
				else if(CanResumeVideo())
				{
					OnPlayButton();
				}
			}
		}
	}

	/// <summary>
	/// Worked example: with a 60 second total at 15500 ms, 44.5 seconds remain and the label shows
	/// 44, while the fill is 1 - 15.5/60, about 0.742. The label is clamped to zero and to the
	/// previous value. The fill is not clamped, so after a rewind the bar grows while the number
	/// holds.
	/// </summary>
	void updateVideoProgressUI()
	{		
		float currentVideoPositionInSeconds = _mediaPlayerController.GetSeekPosition() / 1000f;

		float progress = 0f;
		int secondsRemaining = (int) (_totalVideoDurationInSeconds - currentVideoPositionInSeconds);		

		if(secondsRemaining < 0) 
		{
			secondsRemaining = 0;
		}
		else if(secondsRemaining > _lastSecondRemainingValue)
		{
			secondsRemaining = _lastSecondRemainingValue;
		}

		_lastSecondRemainingValue = secondsRemaining;

		if(_totalVideoDurationInSeconds > 0)
		{
			progress = 1f - (currentVideoPositionInSeconds / _totalVideoDurationInSeconds);
		}

		_videoTimerLabel.text = secondsRemaining.ToString();
		_videoTimerFillbar.fillAmount = progress;
	}

	/// <summary>
	/// Cancels any running tween on the canvas so that fades do not overlap, then restores full
	/// alpha before waiting and fading out.
	/// </summary>
	IEnumerator DelayedButtonsFade()
	{
		LeanTween.cancel(_canvasGroup.gameObject);

		_canvasGroup.alpha = 1;

		yield return new WaitForSeconds(_videoButtonsDuration);

		LeanTween.value(_canvasGroup.gameObject, 1f, 0f, _videoButtonsFadeDuration)
			.setOnUpdate( (float alpha) => _canvasGroup.alpha = alpha );
	}	

	/// <summary>
	/// Any player error is logged and the scene is left.
	/// </summary>
	void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
	{
		GameLog.LogError("On error in media play, errorCode: " + errorCode.ToString() + " errorCodeExtra: " + errorCodeExtra);
		OnBackTransition();
	}

	/// <summary>
	/// Polls a GET request once per frame. Error text containing 404 or 403 means not found without
	/// a log, and any other error is logged. Completion or the first downloaded bytes mean the file
	/// exists, and the request is then aborted so the video is not fully downloaded.
	/// </summary>
	public IEnumerator webFileExists(string uri)
	{
		using(UnityWebRequest request = UnityWebRequest.Get(uri))
		{
			request.Send();

			while(true)
			{
				if (request.isError)
				{				
					if(request.error.Contains(c_fileAtURLNotFoundCode) || request.error.Contains(c_fileAtURLForbiddenCode))
					{					
						_fileFound = false;

						break;
					}
					else
					{
						GameLog.LogError("webFileExists for file: " + uri + " error: " + request.error);
					
						_fileFound = false;					
						break;
					}
				}
				else if(request.isDone || request.downloadProgress > 0)
				{
					_fileFound = true;
					request.Abort();
					break;
				}
				
				yield return null;
			}
		}
	}

	/// <summary>
	/// The CanPauseVideo guard keeps these callbacks from pausing twice.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(CanPauseVideo())
		{
			OnPauseButton();
		}
	}

	/// <summary>
	/// hasFocus is not checked, so a playing video pauses on any focus change.
	/// </summary>
	void OnApplicationFocus(bool hasFocus)
	{
		if(CanPauseVideo())
		{
			OnPauseButton();
		}
	}
}
