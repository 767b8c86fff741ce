/*
 * Controls a loading screen with two views: a download status view with a progress bar, percentage
 * and step text, and a loop view showing the hospital name. In either view, Update cycles
 * localized tips, showing each for _tipsShowTime seconds and then hiding the text for
 * _timeBetweenTips seconds. Whenever the screen is activated, the background narrative animation
 * starts at a time picked at random from _timesToStartAnimation. InitializeDownloadingScreen
 * builds the tip list that showNextTip reads.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenLogic : MonoBehaviour
{
    [SerializeField]
    private GameObject _loadingStatusGroup;
    [SerializeField]
    private GameObject _loadingLoopGroup;
    [SerializeField]
    private Text _loadingDescription;
    [SerializeField]
    private Text _loadingPercentage;
    [SerializeField]
    private Text _loadingHospitalName;
    [SerializeField]
    private Image _loadingProgression;

    [TermsPopup]
    [SerializeField] private string[] _tipsArray;
    [SerializeField] private float _tipsShowTime = 5f;
    [SerializeField] private float _timeBetweenTips = 1f;
    [SerializeField] private Text _tipsText;
    [SerializeField] private Animator _backgroundAnimator;
    [SerializeField] private float[] _timesToStartAnimation;

    /// <summary>
    /// Counts down each frame; when it reaches zero, Update switches between showing and hiding a
    /// tip.
    /// </summary>
    private float _tipTimer = 0f;
    /// <summary>
    /// Index into _tipList that wraps to the start after the last tip.
    /// </summary>
    private int _nextTip = 0;
    private List<string> _tipList;
    private bool _isShowingTip = false;

    public void InitializeDownloadingScreen()
    {
        gameObject.SetActive(true);
        _loadingStatusGroup.SetActive(true);
        _loadingLoopGroup.SetActive(false);

        _loadingProgression.fillAmount = 0f;
        _loadingPercentage.text = string.Empty;
        _loadingDescription.text = ScriptLocalization.Get("General/Step_0_DownloadProfile");

        _tipList = new List<string>();
        // The tips are copied into a new list, so shuffling it leaves _tipsArray in its inspector
        // order.
        _tipList.AddRange(_tipsArray);
        _tipList.Shuffle();

        // Layer -1 with a fixed-time offset starts the intro at one of the configured times;
        // Random.Range with ints excludes the upper bound, so any index is valid, but the array
        // needs at least one entry.
        _backgroundAnimator.PlayInFixedTime("LoadingNarrativeIntro", -1, _timesToStartAnimation[Random.Range(0, _timesToStartAnimation.Length)]);

        showNextTip();
    }

    public void changeToInitializingText()
    {
        _loadingDescription.text = ScriptLocalization.Get("General/Init_Downloads");
    }

    public void SetStartDownloading(string key, int currentStep, int totalSteps)
    {
        _loadingProgression.fillAmount = 0;
        // The localized text is a format string receiving {0} as the current step and {1} as the
        // total.
        _loadingDescription.text = string.Format(ScriptLocalization.Get(key), currentStep, totalSteps);
    }

    public void SetDownloadingPercentage(float percentage)
    {
        _loadingProgression.fillAmount = percentage;
        // The percentage is a 0 to 1 fraction shown with two decimals, so 0.4567 becomes "45.67%".
        _loadingPercentage.text = (percentage * 100).ToString("f2") + "%";
    }

    void DisplayHospitalName()
    {
        if (ProfileManager.Instance != null && !string.IsNullOrEmpty(ProfileManager.Instance.LocalProfileData.HospitalName))
        {
            _loadingHospitalName.text = ProfileManager.Instance.LocalProfileData.HospitalName;
        }
        else
        {
            _loadingHospitalName.text = string.Empty;
        }
    }

    public void ActivateLoadingLoop(bool showHospitalName = true)
    {
        if (showHospitalName)
        {
            DisplayHospitalName();
        }

        // The tip and animation restart only when coming from hidden, so repeated calls on a
        // visible screen keep them running.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            showNextTip();
            _backgroundAnimator.PlayInFixedTime("LoadingNarrativeIntro", -1, _timesToStartAnimation[Random.Range(0, _timesToStartAnimation.Length)]);
        }

        _loadingStatusGroup.SetActive(false);
        _loadingLoopGroup.SetActive(true);
    }

    public bool isActive()
    {
        return gameObject.activeInHierarchy;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Unity calls Update only while the object is active, so the tip cycle pauses when the
        // screen is hidden.
        _tipTimer -= Time.deltaTime;
        if (_tipTimer <= 0f)
        {
            if (_isShowingTip)
            {
                _isShowingTip = false;
                _tipsText.gameObject.SetActive(false);

                _tipTimer = _timeBetweenTips;
            }
            else
            {
                showNextTip();
            }
        }


    }
    private void showNextTip()
    {
        _isShowingTip = true;
        _tipsText.gameObject.SetActive(true);
        _tipTimer = _tipsShowTime;
        _tipsText.text = ScriptLocalization.Get(_tipList[_nextTip]);
        // With 3 tips, the order runs 0, 1, 2, 0 and so on.
        _nextTip = (_nextTip + 1) % _tipList.Count;
    }
}
