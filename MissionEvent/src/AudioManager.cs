using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps every scene sound effect clip keyed by its event, and owns the music, ambience, effect,
/// queued effect and narrative sources.
/// </summary>
public class AudioManager : Singleton<AudioManager> {
	//General Mixers
	[SerializeField] private AudioMixer _masterMusicMixer;
	[SerializeField] private AudioMixer _masterSfxMixer;

	//Audio Sources
	[SerializeField] private AudioSource _musicAudioSource;
	[SerializeField] private AudioSource _ambienceAudioSource;
	[SerializeField] private AudioSource _sfxAudioSource;
	[SerializeField] private AudioSource _sfxAudioSourceQueued;
	[SerializeField] private AudioSource _narrativeAudioSource;

	//Snapshots
	[SerializeField] private AudioMixerSnapshot _defaultSnapshot;

	//Loader
	[Header("Asset Management")]
	[SerializeField] private AssetLoaderAsyncOperation _loader;

	//Mixer volume handling
	private float _maximumMusicMixerVolume;
	private float _maximumSfxMixerVolume;
	/// <summary>
	/// Mixer level in decibels written when a channel is switched off; -80 dB is the lowest level a
	/// Unity mixer takes, which is silence.
	/// </summary>
	private const float c_minimumMixerVolume = -80f;
	private const string c_mixerVolumeParameter = "MasterVolume";

	//Narrative music configuration
	[Header("Narrative Music Configuration")]
	[SerializeField] private float _secondsToFadeOutMusic = 1;
	private AudioEventsType _currentNarrativeAudioEvent = AudioEventsType.None;

	/// <summary>
	/// Clips played with forceSingleFrameInstance during the current frame, emptied one frame after
	/// the latest such request.
	/// </summary>
	private List<AudioClip> _currentFrameRequestedAudioClips = new List<AudioClip>();

	/// <summary>
	/// Each event may be added only once between clears, because Dictionary.Add throws on a
	/// repeated key.
	/// </summary>
	private Dictionary<AudioEventsType, AudioClip> _sfxsInScene = new Dictionary<AudioEventsType, AudioClip>();

	public enum SpecialSFXState{
		None,
		TumorRemoval,
	}

	/// <summary>
	/// Initialize after necessary managers have been initialized
	/// </summary>
	protected override void onAwake() {
		// Init reads profile settings, so it waits until the other managers report ready.
		StartCoroutine(WaitForGameInitialization());
	}

	/// <summary>
	/// Required operation before audio ready is comfirmed
	/// </summary>
	/// <returns>Yield until Game needed systems are initialized</returns>
	private IEnumerator WaitForGameInitialization() {
		while(!Singleton<InitializationManager>.Instance.IsInitializationReady) {
			yield return null;
		}
		Init();
	}

	/// <summary>
	/// Initialization call to setup mixers.
	/// </summary>
	private void Init() {
		// If the profile is not ready, the mixers keep their asset levels and both maximum volumes
		// stay 0.
		if(Singleton<ProfileManager>.Instance.IsInitialized) {
			// The level must be read before it is overwritten, because the toggles restore this
			// value when a channel is switched back on.
			_masterMusicMixer.GetFloat(c_mixerVolumeParameter, out _maximumMusicMixerVolume);
			float volume = !Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled ? c_minimumMixerVolume : _maximumMusicMixerVolume;
			_masterMusicMixer.SetFloat(c_mixerVolumeParameter, volume);

			_masterSfxMixer.GetFloat(c_mixerVolumeParameter, out _maximumSfxMixerVolume);
			volume = !Singleton<ProfileManager>.Instance.LocalProfileData.IsSfxEnabled ? c_minimumMixerVolume : _maximumSfxMixerVolume;
			_masterSfxMixer.SetFloat(c_mixerVolumeParameter, volume);
		}
	}

	/// <summary>
	/// Change audio sources on scene change
	/// </summary>
	/// <param name="audioAreaTypes">Areas whose sfx are loaded for the scene</param>
	public IEnumerator LoadSFXForScene(AudioEventAreaType[] audioAreaTypes) {
		// Clips from the previous scene are dropped first, so keys loaded again for the new scene
		// do not collide.
		_sfxsInScene.Clear();
		yield return StartCoroutine(InstantiateClipsForAreaTypes(audioAreaTypes));
	}

	private IEnumerator InstantiateClipsForAreaTypes(AudioEventAreaType[] audioAreaTypes) {
		for(int i = 0; i < audioAreaTypes.Length; i++) {
			// An area type outside the switch keeps this empty dictionary and loads nothing.
			Dictionary<AudioEventsType, AudioConfigurationEntriesData> sfxToLoad = new Dictionary<AudioEventsType, AudioConfigurationEntriesData>();
			switch(audioAreaTypes[i]) {
			case AudioEventAreaType.COMMON:
				sfxToLoad = Singleton<DataManager>.Instance.SfxForAllScenes;
				break;
			case AudioEventAreaType.HOSPITAL:
				sfxToLoad = Singleton<DataManager>.Instance.SfxForHospital;
				break;
			case AudioEventAreaType.SURGERY:
				sfxToLoad = Singleton<DataManager>.Instance.SfxForSurgery;
				break;
			}
			yield return StartCoroutine(InstantiateClips(sfxToLoad));
		}
	}

	private IEnumerator InstantiateClips(Dictionary<AudioEventsType, AudioConfigurationEntriesData> sfxToInstantiate) {
		foreach (KeyValuePair<AudioEventsType, AudioConfigurationEntriesData> sfxConfig in sfxToInstantiate) {
			// The single loader is reused, so assets load one after another, each waiting for the
			// previous one.
			_loader.Init(sfxConfig.Value.Audioassetname, sfxConfig.Value.Assetbundlename, true);
			while(!_loader.IsDone) {
				yield return null;
			}
			if(_loader.LoadedObject == null) {
				GameLog.LogError("The target asset:" + sfxConfig.Value.Audioassetname + " is null! Bundle path " + sfxConfig.Value);
				// A failed asset ends this area's loop, so its remaining clips are skipped, but
				// later areas still load.
				break;
			}else{
				AudioClip audioObj = Instantiate(_loader.LoadedObject, Vector3.zero, Quaternion.identity) as AudioClip;
				_sfxsInScene.Add(sfxConfig.Key, audioObj);
			}
		}
	}

	/// <summary>
	/// Method to toggle music settings
	/// </summary>
	public void ToggleMusic() {
		// The new state is the stored one inverted; the mixer is set before the setting is saved.
		bool musicEnabled = !Singleton<ProfileManager>.Instance.LocalProfileData.IsMusicEnabled;
		float volume = !musicEnabled ? c_minimumMixerVolume : _maximumMusicMixerVolume;
		_masterMusicMixer.SetFloat(c_mixerVolumeParameter, volume);
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdateIsMusicEnabled(musicEnabled);
	}

	/// <summary>
	/// Method to toggle sfx settings
	/// </summary>
	public void ToggleSfx() {
		bool sfxEnabled = !Singleton<ProfileManager>.Instance.LocalProfileData.IsSfxEnabled;
		float volume = !sfxEnabled ? c_minimumMixerVolume : _maximumSfxMixerVolume;
		_masterSfxMixer.SetFloat(c_mixerVolumeParameter, volume);
		Singleton<ProfileManager>.Instance.LocalProfileData.UpdateIsSfxEnabled(sfxEnabled);
	}

	/// <summary>
	/// Plays target music clip on music audio source or on ambience audio source.
	/// </summary>
	/// <param name="musicToPlay">Music to play.</param>
	/// <param name="isAmbienceSound">If set to <c>true</c> is ambience sound.</param>
	/// <param name="canInterruptCurrentMusic">If set to <c>true</c> can interrupt current music.</param>
	/// <param name="canLoop">If set to <c>true</c> can loop.</param>
	public void PlayMusic(AudioClip musicToPlay, bool isAmbienceSound = false, bool canInterruptCurrentMusic = true, bool canLoop = false) {
		if(musicToPlay == null) {
			return;
		}
		if(!canInterruptCurrentMusic) {
			// Without interrupting, nothing plays while narrative music is on or while another
			// clip plays; the same clip is replayed.
			if(_narrativeAudioSource.isPlaying || (_musicAudioSource.isPlaying && _musicAudioSource.clip != musicToPlay)) {
				return;
			}
		}
		AudioSource targetAudioSource = !isAmbienceSound ? _musicAudioSource : _ambienceAudioSource;

		targetAudioSource.clip = musicToPlay;
		targetAudioSource.loop = canLoop;
		targetAudioSource.Play();
	}

	public void PlayMusic(IntroloopAudio musicToPlay, bool canInterruptCurrentMusic = true){
		if(musicToPlay == null) {
			return;
		}
		if(!canInterruptCurrentMusic) {
			// Only the two audio sources are checked, not whether the Introloop player is already
			// playing.
			if(_narrativeAudioSource.isPlaying || _musicAudioSource.isPlaying) {
				return;
			}
		}

		IntroloopPlayer.Instance.PlayFade(musicToPlay, 0.25f);
	}

	/// <summary>
	/// Stops all manager attached sounds
	/// </summary>
	/// <param name="stopAmbience">If set to <c>true</c> stop ambience.</param>
	public void StopCurrentMusic(bool stopAmbience = false) {
		_musicAudioSource.Stop();
		// Music can be on either the music source or the Introloop player, so both are stopped.
		IntroloopPlayer.Instance.Stop();
		if(stopAmbience) {
			StopCurrentAmbience();
		}
	}

	public void StopCurrentAmbience() {
		_ambienceAudioSource.Stop();
	}

	/// <summary>
	/// Transitions to snapshot. Used to mix current state with targeted mix volume and time
	/// </summary>
	/// <param name="targetSnapShot">To transform states.</param>
	/// <param name="transitionTime">Transition time.</param>
	public void TransitionToSnapshot(AudioMixerSnapshot targetSnapShot, float transitionTime = 0.5f) {
		// A null snapshot jumps to the default mix at once, ignoring transitionTime.
		if(targetSnapShot == null) {
			_defaultSnapshot.TransitionTo(0);
			return;
		}
		targetSnapShot.TransitionTo(transitionTime);
	}

	/// <summary>
	/// Check if an audio clip is currently being player
	/// </summary>
	/// <returns><c>true</c>, if playing audio was ised, <c>false</c> otherwise.</returns>
	/// <param name="audioToCheck">Audio to check.</param>
	public bool IsPlayingAudio(AudioClip audioToCheck) {
		return _musicAudioSource.clip == audioToCheck && _musicAudioSource.isPlaying;
	}

	/// <summary>
	/// Gets the time remaining for music clip.
	/// </summary>
	/// <returns>The time remaining for music clip.</returns>
	public float GetTimeRemainingForMusicClip() {
		// Returns 0 when nothing plays; for example, a 120 s clip at 45 s leaves 75 s.
		return _musicAudioSource.isPlaying ? _musicAudioSource.clip.length - _musicAudioSource.time : 0;
	}

	private IEnumerator SingleFrameOneShotReset() {
		yield return null; // wait for a frame
		_currentFrameRequestedAudioClips.Clear(); // reset the list for the next frame
	}



	/// <summary>
	/// Plays target SFX on sfx audio source.
	/// </summary>
	/// <param name="sfxToPlay">Sfx to play.</param>
	/// <param name="mustLoop">If set to <c>true</c> must loop.</param>
	/// 
	public void PlaySFX(AudioEventsType sfxEventToPlay, bool mustLoop = false, AudioEventsType sfxEventToQueue = AudioEventsType.None, bool mustLoopQueuedEvent = false, bool forceSingleFrameInstance = false) {
		// Sound effects requested while the loading screen is shown are dropped.
		if(Singleton<InitializationManager>.Instance.LoadingScreenLogic.isActive()) {
			return;
		}

		AudioClip sfxToPlay = null;
		if(_sfxsInScene.TryGetValue(sfxEventToPlay, out sfxToPlay)) {
			_sfxAudioSource.loop = mustLoop;
			if(mustLoop) {
				_sfxAudioSource.clip = sfxToPlay;
				_sfxAudioSource.Play();
			} else {

				// A second request for the same clip in one frame is dropped, so stacked one-shots
				// do not play louder.
				if(forceSingleFrameInstance && _currentFrameRequestedAudioClips.Contains(sfxToPlay))
					return;

				if(forceSingleFrameInstance) {
					_currentFrameRequestedAudioClips.Add(sfxToPlay);
					// Restarting the coroutine moves the clear to one frame after this latest
					// request.
					StopCoroutine("SingleFrameOneShotReset");
					StartCoroutine("SingleFrameOneShotReset");
				}

				_sfxAudioSource.PlayOneShot(sfxToPlay);
			}
			if(sfxEventToQueue != AudioEventsType.None) {
				// This is an absolute DSP clock time: at dspTime 10.0 with a 1.5 s clip, the
				// queued sound starts at 11.5.
				double queuedStartDspTime = AudioSettings.dspTime + sfxToPlay.length;
				PlayQueuedSFX(sfxEventToQueue, mustLoopQueuedEvent, queuedStartDspTime);
			}
		}else{
			GameLog.LogWarning("AudioManager PlaySFX: event " + sfxEventToPlay.ToString() + " has not been made available for current scene.");
		}
	}

	private void PlayQueuedSFX(AudioEventsType sfxEventToQueue, bool mustLoop, double scheduledTime) {
		AudioClip sfxToPlay = null;
		// A queued event that was not loaded for the scene is skipped without a warning.
		if(_sfxsInScene.TryGetValue(sfxEventToQueue, out sfxToPlay) ) {
			_sfxAudioSourceQueued.clip = sfxToPlay;
			_sfxAudioSourceQueued.PlayScheduled(scheduledTime);
			_sfxAudioSourceQueued.loop = mustLoop;
		}
	}

	/// <summary>
	/// Stops the current SFX.
	/// </summary>
	public void StopCurrentSFX() {
		_sfxAudioSource.Stop();
		_sfxAudioSourceQueued.Stop();
	}

	/// <summary>
	/// Loads SFX on narrative audio source. It will stop current music source
	/// </summary>
	/// <param name="narrativeMusic">Narrative music.</param>
	public IEnumerator LoadMusicForNarrative(AudioEventsType narrativeMusic) {
		if(narrativeMusic == AudioEventsType.None) {
			yield break;
		}

		// A narrative track that is still active is cut without a fade before the next one loads.
		if(_currentNarrativeAudioEvent != AudioEventsType.None) {
			StopCoroutine("FadeOutNarrativeMusic");
			OnFadeOutNarrativeEnd();
		}

		_currentNarrativeAudioEvent = narrativeMusic;
		GameLog.Log("Loading narrative audio: " + _currentNarrativeAudioEvent);
		AudioConfigurationEntriesData audioToPlay;
		{
			Dictionary<AudioEventsType, AudioConfigurationEntriesData> sfxToLoad = new Dictionary<AudioEventsType, AudioConfigurationEntriesData>();
			// The narrative clip is stored with the scene clips and removed again when it ends.
			if(Singleton<DataManager>.Instance.SfxForNarrative.TryGetValue(_currentNarrativeAudioEvent, out audioToPlay)) {
				sfxToLoad.Add(narrativeMusic, audioToPlay);
			}
			yield return StartCoroutine(InstantiateClips(sfxToLoad));
		}

		AudioClip clipToPlay = null;

		// If loading failed, nothing plays, but the event stays recorded as current.
		if (_sfxsInScene.TryGetValue(_currentNarrativeAudioEvent, out clipToPlay)) {
			// A finished fade leaves the volume at 0, so it is raised again before playing.
			_narrativeAudioSource.volume = 1;
			_narrativeAudioSource.clip = clipToPlay;
			// Music stops only once the narrative clip is ready to play.
			StopCurrentMusic();
			_narrativeAudioSource.Play();
		}
	}

	/// <summary>
	/// Stops the music for narrative.
	/// </summary>
	public void StopMusicForNarrative() {
		if(_currentNarrativeAudioEvent == AudioEventsType.None) {
			// With no narrative active, the ward music is still restarted.
			RestartMusicAfterNarrative();
			return;
		}

		StartCoroutine("FadeOutNarrativeMusic");
	}

	/// <summary>
	/// Fades out music narrative
	/// </summary>
	private IEnumerator FadeOutNarrativeMusic() {
		while(_narrativeAudioSource.volume > 0) {
			// With a 1 s fade at 60 frames per second, the volume drops about 0.017 per frame, so
			// it reaches 0 in about 60 frames.
			_narrativeAudioSource.volume -= Time.deltaTime / _secondsToFadeOutMusic;
			yield return null;
		}
		OnFadeOutNarrativeEnd();
	}

	private void OnFadeOutNarrativeEnd() {
		_narrativeAudioSource.volume = 0;
		_narrativeAudioSource.Stop();
		_narrativeAudioSource.clip = null;
		// Removing the key lets the same narrative event be loaded and added again later.
		_sfxsInScene.Remove(_currentNarrativeAudioEvent);
		_currentNarrativeAudioEvent = AudioEventsType.None;
		RestartMusicAfterNarrative();
	}

	private void RestartMusicAfterNarrative() {
		// Music resumes only when the current scene is the hospital view; other scenes stay
		// silent.
		if(Singleton<SceneTransitionManager>.Instance.CurrentSceneController != null) {
			HospitalMainViewController hospitalScene = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
			if(hospitalScene != null) {
				hospitalScene.PlayHospitalMusic(true);
			}
		}
	}
}
