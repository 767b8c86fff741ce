/*
 * Downloads each episode video listed in DataManager into the app's persistent data folder, in the
 * current language. Init starts a WWW request per missing file, keyed by its local path, after
 * deleting an older file with the same base name. Update polls the requests each frame, reports
 * combined progress to the loading screen, writes finished files, and handles errors by retrying,
 * switching to the English file or dropping the download. When none remain it sets IsDownloadReady
 * and disables itself, while a lost network or a failed write stops polling for good.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;

public class VideoDownloadManager : Singleton<VideoDownloadManager>
{
	#region Properties

	/// <summary>
	/// Keyed by the full local file path each download is written to, and static, so it is shared
	/// by every instance of this class.
	/// </summary>
	private static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
	private static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
	private bool _isDownloadReady;
	private bool _initializedAllVideoDownloads;
	/// <summary>
	/// Set by Update on network loss or a write failure and never cleared here, so once either is
	/// true Update returns at its start on every later frame.
	/// </summary>
	private bool _networkNotAvailable;
	private bool _hasWriteVideoFileError;
	/// <summary>
	/// Number of downloads started by Init, which Update uses as the divisor for overall progress.
	/// </summary>
	private int _currentWwwOpsCount;
	private float _currentWwwOpsPercentage;
	private const string c_videosMainPath = "/Videos/";
	private const string c_languageCodePrefix = "LANG-";
	private const string c_fileAtURLForbiddenCode = "403";
	private const string c_fileAtURLNotFoundCode = "404";
	private const string c_networkNotAvailableCode = "Could not resolve host:";
	private const string c_networkDisabledCode = "Failed downloading video from";
	private const string c_messageConfirmKey = "General/Message_Confirm";
	private const string c_insufficientSpaceTitleKey = "General/Message_Warning";
	private const string c_insufficientSpaceSubTitle = "General/Insufficient_Space_Error_Title";
	private const string c_insufficientSpaceDesc = "General/Insufficient_Space_Error_Desc";
	#endregion

	#region MBhs

	public bool IsDownloadReady
	{
		get
		{
			return _isDownloadReady;
		}
	}

	#endregion

	#region External

	public void Init()
	{
		InitializeAllVideoDownloads();
	}

	#endregion

	#region Internal

	private void InitializeAllVideoDownloads()
	{
		foreach(MovieEpisodesDataEntriesData episodesData in DataManager.Instance.MovieEpisodesDataMap.Values)
		{
			StartVideoDownload(episodesData);
		}

		_initializedAllVideoDownloads = true;
	}

	private void StartVideoDownload(MovieEpisodesDataEntriesData episodesData)
	{
		// With Filenamebase "ep1", a language code "fr" and Filenameendsuffix "_v2", filename is
		// "ep1LANG-fr" and the saved file is "ep1LANG-fr_v2.mp4".
		string filename = episodesData.Filenamebase + GetLanguageFilenameCode();
		string endFileName = filename + episodesData.Filenameendsuffix + ".mp4";
		string mainPath = "http://static.game.example/game-assets/game_";
		string baseURL;
		ServerEnvironments environment = Singleton<InitializationManager>.Instance.CurrentEnvironment;
		// The environment name is lowercased with a fixed culture so the host path does not vary
		// with device locale.
		baseURL = mainPath + environment.ToString().ToLower(Constants.englishCultureInfo);
		string url = baseURL + c_videosMainPath + episodesData.Pathtovideo + endFileName;
		string localPath = Application.persistentDataPath + Path.DirectorySeparatorChar + endFileName;

		if (File.Exists(localPath))
		{
			GameLog.LogWarning("[VideoDownloadManager] Will not download file " + url + " since it's already available in " + localPath);
			return;
		}

		// Delete any file that matches the same base name
		string[] files = Directory.GetFiles(Application.persistentDataPath, filename + "*", SearchOption.TopDirectoryOnly);

		if (files.Length > 0)
		{
			File.Delete(files[0]);
			GameLog.LogWarning("[VideoDownloadManager] Trying to download a new version of " + filename + ". Will remove the current version on device first: " + files[0]);
		}

		WWW request = new WWW(url);
		m_DownloadingWWWs.Add(localPath, request);

		_currentWwwOpsCount = m_DownloadingWWWs.Count;
		GameLog.Log("[VideoDownloadManager] Downloading file from " + url + " to target location " + localPath);
	}

	private void Update()
	{
		if (!_initializedAllVideoDownloads)
		{
			return;
		}

		if (_networkNotAvailable)
		{
			return;
		}

		if (_hasWriteVideoFileError)
		{
			return;
		}

		List<string> filesToBeRemoved = new List<string>();
		List<string> filesWithError = new List<string>();

		// Reset last frame's known progress
		_currentWwwOpsPercentage = (_currentWwwOpsCount - m_DownloadingWWWs.Count) * 1.0f;

		// Add 1 oustanding to current progress for each downloading WWW.
		foreach (KeyValuePair<string, WWW> download in m_DownloadingWWWs)
		{
			// Checked for each entry before any work, so losing the network shows the error popup
			// and stops this and every later Update without writing or cleaning anything.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Singleton<InitializationManager>.Instance.ShowABErrorPopUp();
				_networkNotAvailable = true;
				return;
			}

			WWW www = download.Value;

			_currentWwwOpsPercentage += www.progress;
	
			// Errored and finished entries are only collected here, because the dictionary cannot
			// be changed while it is being enumerated.
			if (!string.IsNullOrEmpty(www.error))
			{
				if (m_DownloadingErrors.ContainsKey(download.Key))
				{
					m_DownloadingErrors[download.Key] = string.Format("[VideoDownloadManager] Failed downloading video from {0}: {1}", www.url, www.error);
				}
				else
				{
					m_DownloadingErrors.Add(download.Key, string.Format("[VideoDownloadManager] Failed downloading video from {0}: {1}", www.url, www.error));
				}

				filesWithError.Add(download.Key);

				continue;
			}

			if (www.isDone)
			{
				GameLog.Log("[VideoDownloadManager] Downloading " + download.Key + " is done at frame " + Time.frameCount);

				try
				{
					// A write failure, such as a full disk, sets the sticky flag and shows a popup
					// that quits the app on accept. The break skips the remaining entries, but the
					// rest of this Update still runs.
					File.WriteAllBytes(download.Key, www.bytes);
				}
				catch (IOException ex)
				{
					_hasWriteVideoFileError = true;
					GameLog.LogError("[VideoDownloadManager] " + ex.ToString());
					SmallPopUpModel popUp = new SmallPopUpModel
					{
						popUpIndex = PopUpSceneIndex.BaseSmallPopUp, 
						isError = true,
						buttonAcceptTextKey = c_messageConfirmKey, 
						titleTextKey = c_insufficientSpaceTitleKey, 
						secondaryTitleKey = c_insufficientSpaceSubTitle, 
						descriptionTextKey = c_insufficientSpaceDesc, 
						onAcceptAction = Application.Quit 
					};
					Singleton<PopUpManager>.Instance.ShowPopUp(popUp);

					break;
				}

				// Only files written without an exception are queued for removal.
				filesToBeRemoved.Add(download.Key);
			}
		}

		float loadingPercent = _currentWwwOpsPercentage / _currentWwwOpsCount;
		Singleton<InitializationManager>.Instance.LoadingScreenLogic.SetDownloadingPercentage(loadingPercent);

		foreach (string key in filesWithError)
		{
			WWW www = m_DownloadingWWWs[key];
			string url = www.url;

			// The error text is matched by substring. A network error stops further polling, while
			// a 404 or 403 switches the URL to English, or drops the download when it already was
			// English. Any other error retries the same URL.
			if (www.error.Contains(c_networkNotAvailableCode) || www.error.Contains(c_networkDisabledCode))
			{
				GameLog.LogError("No network connection for video downloading.");
				Singleton<InitializationManager>.Instance.ShowABErrorPopUp();
				_networkNotAvailable = true;
			}
			else if (www.error.Contains(c_fileAtURLNotFoundCode) || www.error.Contains(c_fileAtURLForbiddenCode))
			{
				// Swaps the current language segment for the English one, so when the current
				// language already is English the URL comes out unchanged.
				url = url.Replace(GetLanguageFilenameCode(), GetLanguageFilenameCode(true));
				GameLog.LogWarning("[VideoDownloadManager] Since the file couldn't be downloaded, will try to download the english version instead. New URL is: " + url);
			}

			GameLog.LogError(www.error);

			// An unchanged URL after a 404 or 403 means the English file itself is missing.
			if (url == www.url && (www.error.Contains(c_fileAtURLNotFoundCode) || www.error.Contains(c_fileAtURLForbiddenCode)))
			{
				// No other URL to try, so this download is dropped.
				m_DownloadingWWWs.Remove(key);
				www.Dispose();
				continue;
			}

			// Replace the WWW (received an error), with another that will try to download the english version of it
			// This is done this way in order to not corrupt the m_DownloadingWWWS, when replacing the onError
			m_DownloadingWWWs[key] = new WWW(url);
			www.Dispose();
		}

		foreach (string key in filesToBeRemoved)
		{
			WWW www = m_DownloadingWWWs[key];
			m_DownloadingWWWs.Remove(key);
			www.Dispose();
		}

		if (!IsAnyDownloadRunning())
		{
			_isDownloadReady = true;
			GameLog.Log("[VideoDownloadManager] All videos were succesfully downloaded");
			this.enabled = false;
		}
	}

	public bool IsAnyDownloadRunning()
	{
		return m_DownloadingWWWs.Count > 0;
	}

	public static string GetLanguageFilenameCode(bool forceEnglish = false)
	{
		if (forceEnglish)
		{
			// Uses the I2 Localization code for the language named "English (United States)", so
			// the URL segment matches the English file.
			return c_languageCodePrefix + LocalizationManager.GetLanguageCode("English (United States)");
		}

		return c_languageCodePrefix + LocalizationManager.CurrentLanguageCode;
	}

	#endregion
}
