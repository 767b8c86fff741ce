using UnityEngine;

/// <summary>
/// Shows the screen tutorials. A screen asks for its tutorial when it loads; it shows only the
/// first time (the profile remembers it as seen) and only while tutorials are enabled. The help
/// buttons show a tutorial again on demand, or the last one a screen asked for.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    private GameObject _currentTutorial;
    private bool _hasLatestRequested;
    private TutorialId _latestRequested;

    public bool EnableDisplayTutorial
    {
        get { return Singleton<ProfileManager>.Instance.LocalProfileData.CanDisplayTutorials; }
    }

    /// <summary>
    /// True when the tutorial was shown now; false when tutorials are off, it was seen before or it
    /// has no data.
    /// </summary>
    public bool RequestTutorialOnScreenLoad(TutorialId tutorialId)
    {
        _latestRequested = tutorialId;
        _hasLatestRequested = true;

        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        if (!EnableDisplayTutorial || profile.HasTutorialBeenSeen(tutorialId.ToString()))
        {
            return false;
        }
        if (!DisplayTutorial(tutorialId))
        {
            return false;
        }
        profile.SaveTutorialSeenData(tutorialId.ToString());
        Singleton<ProfileManager>.Instance.SaveProfile(true);
        return true;
    }

    public void RequestLatestRequestedTutorial()
    {
        if (_hasLatestRequested)
        {
            DisplayTutorial(_latestRequested);
        }
    }

    /// <summary>
    /// Opens the tutorial's prefab (its Tutorialpath under Resources) in place of any tutorial open.
    /// </summary>
    public bool DisplayTutorial(TutorialId tutorialId)
    {
        TutorialDataData data;
        if (!Singleton<DataManager>.Instance.TutorialDataMap.TryGetValue(tutorialId, out data))
        {
            GameLog.LogWarning("[TutorialManager] No tutorial data for " + tutorialId);
            return false;
        }
        GameObject prefab = Resources.Load<GameObject>(data.Tutorialpath);
        if (prefab == null)
        {
            GameLog.LogError("[TutorialManager] Tutorial prefab not found: " + data.Tutorialpath);
            return false;
        }
        CloseTutorial();
        _currentTutorial = Instantiate(prefab);
        return true;
    }

    private void CloseTutorial()
    {
        if (_currentTutorial != null)
        {
            Destroy(_currentTutorial);
            _currentTutorial = null;
        }
    }
}
