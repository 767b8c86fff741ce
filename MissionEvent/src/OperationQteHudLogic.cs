/*
 * Drives the in-operation HUD: the pause button, the life display, the timer text, the fade
 * overlay and good or bad feedback. InitLife must run first, because it stores the scene
 * controller that showPauseScreen, finishTime and startTimeOut call into. Life points and error
 * counts are held by LifeLabelLogic, and this class only forwards calls to it. Life changes are
 * shown through the animator's "Start", "Mistake" and "StartTimeOut" triggers and its IsTimeOut
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

///<summary>
///Controls the hud in the BriefSceneController.
///</summary>
public class OperationQteHudLogic : MonoBehaviour
{
    public Image blackOutImage;

    [SerializeField]
    private GameObject _pauseButton;

    [SerializeField]
    private RectTransform myCanvas;

    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private GameObject _lifeObject;

    [Header("Life and Timer Logic")]
    [SerializeField]
    private LifeLabelLogic _lifeLabelLogic;

    [SerializeField]
    private Text _surgeryTimerText;

    [SerializeField]
    private Text _surgeryTimerTextShadow;

    [SerializeField]
    private float _lifeMistakeCooldown = 3f;

    [SerializeField]
    private Animator _lifeAnimator;

    [SerializeField]
    private Image _timeBar;

    [SerializeField]
    private FeedbackLogic _feedbackLogic;
    

    private BriefSceneController _sceneController;

    private bool _isPaused;

    private int _missionCapForFeedback;

    private bool _enableToolGlow;

    public LifeLabelLogic LifeLabelLogic {
        get {
            return _lifeLabelLogic;
        }
    }

    public BriefSceneController SceneController {
        get {
            return _sceneController;
        }
    }

    public bool IsPaused
    {
        get
        {
            return _isPaused;
        }
    }

    public int MissionCapForFeedback
    {
        get
        {
            return _missionCapForFeedback;
        }
    }

    public void showPauseScreen ()
    {
        // The pause sound plays first, then the controller pauses the operation, then the button
        // press is logged.
        AudioManager.Instance.PlaySFX(AudioEventsType.ButtonPause, false, AudioEventsType.None, false, false);
        _sceneController.pauseOperation();
        AnalyticsManager.Instance.UiElement("HUDD_001");
    }


    public void setBlackOutAlpha(float alpha)
    {
        // Color is a struct, so it is copied, changed and assigned back. An alpha of 0.5 keeps the
        // RGB and half-fades the overlay.
        Color c = blackOutImage.color;
        c.a = alpha;
        blackOutImage.color = c;
    }



    public void InitLife(BriefSceneController briefController)
    {
        _sceneController = briefController;
        _lifeObject.SetActive(true);

        _pauseButton.SetActive(true);
        // The controller's fail-screen and low-life methods are passed as callbacks, so
        // LifeLabelLogic can end or warn the run.
        _lifeLabelLogic.Init(briefController, null, briefController.ShowFailOperationScreen, briefController.OnLiveLow);
        _lifeAnimator.SetTrigger("Start");
        // Clears any timeout state left from an earlier run.
        _lifeAnimator.SetBool("IsTimeOut",false);

        _isPaused = false;
    }

    public void setTime(float time)
    {
        // The time is read as seconds, so 75 becomes a TimeSpan of 1:15 before Constants formats
        // it.
        Constants.formatTimeAndSetText(_surgeryTimerText, TimeSpan.FromSeconds(time), false);

        // The shadow text is optional and copies the text after it is set, so both always match.
        if (_surgeryTimerTextShadow != null)
        {
            _surgeryTimerTextShadow.text = _surgeryTimerText.text;
        }
    }

    public void RefreshLife(BriefSceneController briefController)
    {
        _lifeLabelLogic.RefreshLifePoints(briefController);
    }

    public int GetRemainingLifePoints()
    {
        return _lifeLabelLogic.getRemainingLife();
    }

    public bool InflictLifeDamage()
    {
        // The Mistake animation fires on every call, whatever damageLife returns.
        _lifeAnimator.SetTrigger("Mistake");
        return _lifeLabelLogic.damageLife();
    }

    public void AddToErrorCount()
    {
        _lifeLabelLogic.increaseErrorCount();
    }

    public void finishTime()
    {
        _lifeAnimator.SetBool("IsTimeOut",false);
        _sceneController.ShowFailOperationScreen();
    }

    public void startTimeOut()
    {
        _lifeAnimator.SetTrigger("StartTimeOut");
        // IsTimeOut stays true until finishTime or InitLife clears it.
        _lifeAnimator.SetBool("IsTimeOut",true);
        _sceneController.PlayWarningMusic();
    }

    public void ShowGoodFeedback()
    {
        _feedbackLogic.ShowGoodFeedback();
    }

    public void ShowBadFeedback()
    {
        _feedbackLogic.ShowBadFeedback();
    }
   
}
