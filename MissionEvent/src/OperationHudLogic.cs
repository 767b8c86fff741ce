/*
 * Drives the surgery heads-up display: tool buttons and their glows, the life counter with its
 * mistake cooldown, the countdown timer, step progress markers and a floating progress slider.
 * Init must run first with the scene controller. It hides the life, tools, pause and alert
 * objects, reads caps from general data, caches the screen size and picks the edge mistake-area
 * width from the aspect ratio. InitLife and StartTimer later reveal the HUD and start the clock,
 * and the timer calls back into startTimeOut and finishTime. Input arrives through OnButtonClick
 * and operationMistake, and most actions are passed on to the scene controller, LifeLabelLogic,
 * GameTimeLabelLogic or FeedbackLogic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OperationHudLogic : MonoBehaviour
{
	public LifeLabelLogic LifeLabelLogic       { get { return _lifeLabelLogic; } }
	public BriefSceneController SceneController     { get { return _sceneController; } }
	public bool IsPaused         { get { return _isPaused; } }
	public int MissionCapForFeedback { get { return _missionCapForFeedback; } }
	public Image blackOutImage;

	/// <summary>
	/// Tool Buttons Logic references, must be in this order: NEEDLE_THREAD, LASER, APPLICATOR, SCALPEL, SUCTION, FORCEPS.
	/// </summary>
	[SerializeField, Tooltip("Tool Buttons Logic references, must be in this order: NEEDLE_THREAD, LASER, APPLICATOR, SCALPEL, SUCTION, FORCEPS.")] private List<OperationHudButtonLogic> _buttons = new List<OperationHudButtonLogic>();
    
	/// <summary>
	/// Tool name labels, all shown or hidden together by Init according to difficulty.
	/// </summary>
	[SerializeField] private List<GameObject> _buttonsToolNames = new List<GameObject>();

	/// <summary>
	/// Tool Buttons Glow list, must be in same order than OperationToolEntries enum.
	/// </summary>
    [SerializeField, Tooltip("Tool Buttons Glow list, must be in same order than OperationToolEntries enum.")] private List<GameObject> _buttonsGlow = new List<GameObject>();
	[SerializeField] private GameObject _pauseButton;
    [SerializeField] private RectTransform myCanvas;

    [SerializeField] private Camera mainCamera;

	[Header("Life and Timer Logic")]
	[SerializeField] private LifeLabelLogic _lifeLabelLogic;
	[SerializeField] private GameTimeLabelLogic _surgeryTimerLogic;
    [SerializeField] private Animator _lifeAnimator;
    [SerializeField] private Image _timeBar;
    /// <summary>
    /// Seconds that must pass between two cooldown-gated life losses, measured against
    /// Time.timeSinceLevelLoad.
    /// </summary>
    [SerializeField] private float _lifeMistakeCooldown = 3.0f;

	[Header("Animation related reference")]
	[SerializeField] private FeedbackLogic _feedbackLogic;
	[SerializeField] private GameObject _lifeObject;
	[SerializeField] private GameObject _toolsGroupObj;

    public WoundHelpersLogic woundHelperLogic;

	[Header("Avoid Mistake Area")]
    [SerializeField] private float areaHeight = 0.65f;
    [SerializeField] private float areaWidth16_9 = 0.16f;
    [SerializeField] private float areaWidth16_10 = 0.165f;
    [SerializeField] private float areaWidth4_3 = 0.2f;


    /// <summary>
    /// Index of the next progressStepsSucceed entry to light; setProgressSteps sets it back to 0.
    /// </summary>
    int _currentProgress = 0;
    
    /// <summary>
    /// Screen size captured in Init; isInMistakeArea divides touch positions by these values.
    /// </summary>
    float _screenWidth;
	float _screenHeight;
	float _areaWidth;

	BriefSceneController _sceneController;
	/// <summary>
	/// MAX means no tool is currently selected, so there is no previous highlight to cancel.
	/// </summary>
	OperationToolEntries _lastToolSelected = OperationToolEntries.MAX;
	/// <summary>
	/// Also reset by operationChangeState, so a new stage starts a fresh cooldown window.
	/// </summary>
	float _lastMistakeTime = 0.0f;
	bool _isPaused = false;
	/// <summary>
	/// Stays -1 unless Init finds the MissionCapForSurgeryFeedback entry, then holds that entry's
	/// integer.
	/// </summary>
	int _missionCapForFeedback = -1;
	/// <summary>
	/// Copied from the difficulty's Hashints; when false, SetToolGlow only acts on forced calls.
	/// </summary>
	bool _enableToolGlow = false;

    [SerializeField] private GameObject _qteAlert;

	[Header("Consumable Feedback")]
	[SerializeField] private GameObject _consumableHypothermyObj;
	


	[Header("Progress Steps")]

    [SerializeField] GameObject[] progressSteps;
    [SerializeField] GameObject[] progressLines;
    [SerializeField] GameObject[] progressStepsSucceed;

	[Header("Progress Slider")]
    [SerializeField] RectTransform slider;
    [SerializeField] Animator sliderAnimator;
    [SerializeField] Image sliderProgress;
    [SerializeField] Text sliderValue;
    /// <summary>
    /// Canvas units: the slider sits this far above the touch and is never placed higher than the
    /// limit.
    /// </summary>
    [SerializeField] int sliderVerticalOffset = 80;
    [SerializeField] int sliderVerticalLimit = 290;

    public void Init(BriefSceneController controller)
	{
		_sceneController = controller;
		foreach (OperationHudButtonLogic button in _buttons)
		{
			// Each button is told whether its tool is unavailable for this operation.
			button.Init(this, _sceneController.IsToolUnavailable(button.buttonType));
		}

		int activationDifficultyValue = 0;
        bool showToolNameDifficulty = true;
		GeneralDataData gdd = null;
		// If the entry is missing, names stay visible. Otherwise they are hidden only when the
		// difficulty level exceeds the entry's value; a value of 2 shows names at level 2 and
		// hides them at level 3.
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.OperationMaxDifficultyToShowToolNames, out gdd))
		{
			activationDifficultyValue = gdd.Intvalue;

			if (controller.DifficultyData.Difficultylevel > activationDifficultyValue)
            {
                showToolNameDifficulty = false;
            }

		}
        foreach(GameObject go in _buttonsToolNames)
        {
            go.SetActive(showToolNameDifficulty);
        }


		// Hidden until InitLife reveals them.
		_lifeObject.SetActive(false);
		_toolsGroupObj.SetActive(false);
		_pauseButton.SetActive(false);
		_qteAlert.SetActive(false);

		gdd = null;
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MissionCapForSurgeryFeedback, out gdd))
		{
			_missionCapForFeedback = gdd.Intvalue;
		}

		_enableToolGlow = controller.DifficultyData.Hashints;


		_screenWidth = Screen.width;
		_screenHeight = Screen.height;
		float ratio = _screenWidth / _screenHeight;

		// The 4:3 width is the default. 1920x1080 gives 1.777 and selects the 16:9 width,
		// 1920x1200 gives 1.6 and selects 16:10, and 1024x768 gives 1.333 and keeps 4:3.
		_areaWidth = areaWidth4_3;
		if (ratio >= 1.750f)
		{
			_areaWidth = areaWidth16_9;
		}
		else if (ratio >= 1.580)
        {
            _areaWidth = areaWidth16_10;
        }

        woundHelperLogic.operationType = controller.GetOperationType();
	}

    public void OnBackButton()
    {
		Singleton<AudioManager>.Instance.StopCurrentMusic();
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.BackToLastScene());
    }
    
    public void GoToBriefingScreen()
    {
        Singleton<AudioManager>.Instance.StopCurrentMusic();
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.LoadSceneAsync(SceneIndexEnum.OperationScene, new OperationMainViewModel()));
    }

	public void showPauseScreen()
	{
        _sceneController.operationController.CurrentOperationStage.StopSfxForActiveTool();

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonPause);
		_sceneController.pauseOperation();

	    Singleton<AnalyticsManager>.Instance.UiElement("HUDD_001");
	}
    
	public void ResetScene()
	{
        Singleton<AudioManager>.Instance.StopCurrentMusic();
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.ResetScene());
	}

    public void OnButtonClick(OperationToolEntries button)
    {
        // The chosen tool's glow is switched off even when hints are disabled; the previous button
        // is then un-highlighted by casting the enum to its index in _buttons.
        SetToolGlow(button, forced:true, active:false);
        _sceneController.operationController.changedTool(button);
        if (_lastToolSelected != OperationToolEntries.MAX) {
            _buttons[(int)_lastToolSelected].CancelHighlightedState();
        }
        _lastToolSelected = button;
    }

	public void setBlackOutAlpha(float alpha)
	{
		var c = blackOutImage.color;
		c.a	  = alpha;
		blackOutImage.color = c;
	}

	public void showMessage(string id)
	{
		// Ignores an empty id and the literal "NONE".
		if (id != string.Empty && id != "NONE")
		{
			_sceneController.SurgeryMessageLogic.QueueMessage(id);
        }
    }

    public void hideMessage()
    {
		_sceneController.SurgeryMessageLogic.ForceCloseMessage();
    }

	public void InitLife(BriefSceneController briefController)
	{
		_lifeObject.SetActive(true);
		_toolsGroupObj.SetActive(true);
		_pauseButton.SetActive(true);
		// Hands the controller's fail-screen and low-life handlers to the life label as callbacks.
		_lifeLabelLogic.Init(briefController, null, briefController.ShowFailOperationScreen, briefController.OnLiveLow);
        _lifeAnimator.SetTrigger("Start");
        _lifeAnimator.SetBool("IsTimeOut", false);
		_isPaused = false;
	}

    public void RefreshLife(BriefSceneController briefController)
    {
		_lifeLabelLogic.RefreshLifePoints(briefController);
    }

    public void operationMistake(Vector2 lastFingerPos)
    {
		// Touches in the lower edge bands are ignored, so no life is lost.
		if (!isInMistakeArea(lastFingerPos))
		{
			return;
		}

		InflictLifeDamage();
    }

    public int GetRemainingLifePoints()
    {
        return _lifeLabelLogic.getRemainingLife();
    }

	public void InflictLifeDamage(bool useColdown = true)
	{
		// With the 3 s default, a mistake at 10.0 s costs a life, one at 12.5 s is ignored and one
		// at 13.0 s costs another. Passing false skips the check but still restarts the window.
		float currentTime = Time.timeSinceLevelLoad;
		if (!useColdown || currentTime - _lastMistakeTime >= _lifeMistakeCooldown)
		{
			_lastMistakeTime = currentTime;
			_lifeLabelLogic.damageLife();
            _lifeAnimator.SetTrigger("Mistake");
		}
	}

    public void AddToErrorCount()
    {
        _lifeLabelLogic.increaseErrorCount() ;
    }

    public bool isInMistakeArea(Vector2 lastFingerPos)
    {

        // Converts pixel coordinates to 0..1 fractions of the cached screen size.
        lastFingerPos.x = lastFingerPos.x / _screenWidth;
        lastFingerPos.y = lastFingerPos.y / _screenHeight;

		if (lastFingerPos.y <= areaHeight)
        {
            // On 16:9 (_areaWidth 0.16), x 0.1 at y 0.5 is in the left band and returns false. The
            // same x at y 0.8 is above areaHeight and returns true.
            if (lastFingerPos.x <= _areaWidth || lastFingerPos.x >= 1f - _areaWidth) {
                return false;
            }
        }
        return true;
    }

	public void operationChangeState() 
	{ 
		// Restarting the cooldown here means a mistake within _lifeMistakeCooldown seconds of a
		// stage change is ignored.
		_lastMistakeTime = Time.timeSinceLevelLoad;
	}

	public void StartTimer(BriefSceneController briefController)
	{	
        // Gives the timer the operation time and the time bar, with finishTime and startTimeOut as
        // its callbacks.
        _surgeryTimerLogic.Init(briefController.operationTime, _timeBar, null, finishTime, startTimeOut);
    }

    public void PauseTimer(bool justClock = false)
    {
        _surgeryTimerLogic.Pause();
		// justClock stops only the clock and leaves IsPaused unchanged.
		if (justClock)
		{
			return;
		}

		_isPaused = true;
    }

    public void ResumeTimer()
    {
        _isPaused = false;
        _surgeryTimerLogic.Resume();
    }

    public float getRemainingTime()
    {
        return _surgeryTimerLogic.getRemainingTime();
    }

    public int getErrors()
    {
        return _lifeLabelLogic.getErrors();
    }

    public void finishTime()
    {
        // Clears the time-out animator flag before the fail screen is shown.
        _lifeAnimator.SetBool("IsTimeOut", false);
        _sceneController.ShowFailOperationScreen();
    }

    public void startTimeOut()
    {
        _lifeAnimator.SetTrigger("StartTimeOut");
        _lifeAnimator.SetBool("IsTimeOut", true);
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

	public void ShowEndlessFeedback()
	{
		_feedbackLogic.ShowEndlessBadFeedback();
	}

	public void SetToolGlow(OperationToolEntries tool, bool forced, bool active = true)
	{
		if (forced || _enableToolGlow)
		{
			// Tools whose index is beyond the glow list are ignored.
			if ((int)tool < _buttonsGlow.Count)
			{
				_buttonsGlow[(int)tool].SetActive(active);
			}
		}
	}

	public void ResetToolGlows()
	{
		foreach (GameObject go in _buttonsGlow)
		{
			go.SetActive(false);
		}
	}

	/// <summary>
	/// Only Hypothermy has a feedback object; other consumable types do nothing.
	/// </summary>
	public void ActivateConsumableFeedback(ConsumableType type, bool activation)
	{
		switch(type)
		{
			case ConsumableType.Hypothermy:
				_consumableHypothermyObj.SetActive(activation);
			break;
		}
	}

    public void CleanSelectedButtons()
    {
        foreach (OperationHudButtonLogic button in _buttons)
        {
            button.CancelHighlightedState();
        }
        // With no remembered tool, the next OnButtonClick has no previous highlight to cancel.
        _lastToolSelected = OperationToolEntries.MAX;
    }

    public void resetProgressSteps()
    {

        for (int i = 0; i < progressSteps.Length; i++)
        {
            progressSteps[i].SetActive(false);
        }
        for (int i = 0; i < progressLines.Length; i++)
        {
            progressLines[i].SetActive(false);
        }
        for (int i = 0; i < progressStepsSucceed.Length; i++)
        {
            progressStepsSucceed[i].SetActive(false);
        }
    }

    public void setProgressSteps(int number)
    {
        resetProgressSteps();
        _currentProgress = 0;
        for (int i = 0; i < number; i++)
        {
            progressSteps[i].SetActive(true);
        }
        for (int i = 0; i < number - 1; i++)
        {
            progressLines[i].SetActive(true);
        }
    }

    /// <summary>
    /// Each call lights the next success marker in order, starting from the first after
    /// setProgressSteps.
    /// </summary>
    public void succeedProgressStep()
    {
        progressStepsSucceed[_currentProgress].SetActive(true);
        _currentProgress++;
    }

    public void changeWoundRatio(float value, Vector2 lastFingerPos)
    {
        // The cast truncates, so 0.456 displays as 45%.
        int intValue = (int)(value * 100);

        sliderProgress.fillAmount = value;
        sliderValue.text = intValue + "%";

        // Screen to viewport, scaled to canvas size, then shifted so the canvas centre is the
        // origin. On a 1920x1080 canvas, viewport (0.5, 0.9) becomes (960, 972), then (0, 432);
        // adding 80 gives 512, which the limit caps at 290.
        var pos = (Vector2)mainCamera.ScreenToViewportPoint(lastFingerPos);
        pos = new Vector2(pos.x * myCanvas.sizeDelta.x, pos.y * myCanvas.sizeDelta.y);
        pos = pos - (myCanvas.sizeDelta * 0.5f);
        pos.y = pos.y + sliderVerticalOffset;
        pos.y = Mathf.Min(pos.y, sliderVerticalLimit);

        slider.anchoredPosition = pos;
        sliderAnimator.SetTrigger("Start");
    }

    public void showQteAlert()
    {
        _qteAlert.SetActive(true);
    }
    public void hideQteAlert()
    {
        _qteAlert.SetActive(false);
    }

    /// <summary>
    /// changeWoundRatio uses this camera to convert touch positions.
    /// </summary>
    public void changeMainCamera(Camera camera)
    {
        mainCamera = camera;
    }

}
