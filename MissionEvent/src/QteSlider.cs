/*
 * Runs a timed slider quick-time event in which the player must drag a UI slider forward within a
 * time limit chosen by difficulty. init hides the visuals and loads timings, and startQte resets
 * the slider and starts the countdown. internalUpdate advances the timer, shrinks the glow and
 * speeds up its animator, and fails the event when time runs out. onChangeSliderValue is the
 * slider's change handler: it succeeds only on small forward steps reported on consecutive update
 * frames. Either ending unfreezes the button animation, hides the visuals and reports the result
 * to the owning QteBlock.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slider config: 
/// The timing parameters for the slider are read from the DataManager QTE config items.
/// While the QTE runs, the feedbackGlow rectTransform shrinks horizontally over the time given to move the slider, 
/// and the feedbackAnimator speeds up as that time runs out.
/// The extraFeedback objects are shown and hidden together with the sliderFill.
/// </summary>
public class QteSlider : QteElementBase
{
    public Slider slider;
    public RectTransform feedback;
    public RectTransform feedbackGlow;
    public Animator feedbackAnimator;
    public GameObject[] extraFeedback;
    public GameObject sliderFill;

    public string buttonSliderAnim = "QTE_Desfibrillator_SliderFill";
    /// <summary>
    /// Largest increase of the slider value accepted in one change; a bigger jump, such as clicking
    /// far along the track, sends the slider back to 0.
    /// </summary>
    public float maxSliderClickSeparation = 0.1f;

    private QteSliderStates _state = QteSliderStates.Idle ;

    private float _lastSliderValue;
    /// <summary>
    /// Holds the _frameCounter value of the last slider change, so the next change can tell whether
    /// it came exactly one frame later.
    /// </summary>
    private float _lastSliderChangeFrame;
    private float _stateTimer = 0f;
    /// <summary>
    /// Counts internalUpdate calls in every state; onChangeSliderValue uses it as its frame clock.
    /// </summary>
    private int _frameCounter = 0;

    private float _animationSpeed = 8f;
    private float _goBackAnimationSpeed = 1.5f;
    private float _inactivityTime = 0.4f;
    private float _timeToMove = 4f;

    public override void init(QteBlock qteB, int difficulty)
    {
        base.init(qteB, difficulty);

        slider.enabled = false;
        _state = QteSliderStates.Idle;

        sliderFill.gameObject.SetActive(false);
        feedback.gameObject.SetActive(false);
        foreach (var element in extraFeedback)
            element.SetActive(false);

        // changes to the slider, what makes it harder or easier
        switch (difficulty)
        {
            case 0: _timeToMove = Singleton<DataManager>.Instance.QteConfigMap["QteSliderTimeEasy"]; break;
            case 1: _timeToMove = Singleton<DataManager>.Instance.QteConfigMap["QteSliderTimeMedium"]; break;
            case 2: _timeToMove = Singleton<DataManager>.Instance.QteConfigMap["QteSliderTimeHard"]; break;
            default: break;
        }
        _animationSpeed = Singleton<DataManager>.Instance.QteConfigMap["QteSliderDeltaAnimationSpeed"];
        _goBackAnimationSpeed = Singleton<DataManager>.Instance.QteConfigMap["QteSliderGoBackAnimationSpeed"];
        _inactivityTime = Singleton<DataManager>.Instance.QteConfigMap["QteSliderInactivityTime"];
    }   

    public override void startQte(int qteNumber)
    {
        base.startQte(qteNumber);

        slider.enabled = true;
        slider.value = 0;
        _lastSliderValue = 0;
        // Starting far below any frame count means the first change after start can never look
        // like a consecutive-frame drag.
        _lastSliderChangeFrame = -1000f;
        _state = QteSliderStates.SlideTime;
        // The button animation is frozen on its first frame; failedMove and correctMove set the
        // speed back to 1.
        buttonAnimator.speed = 0;
        buttonAnimator.Play(buttonSliderAnim, 0, 0f);

        sliderFill.gameObject.SetActive(true);
        feedback.gameObject.SetActive(true);

        foreach (var element in extraFeedback)
            element.SetActive(true);

        _stateTimer = 0f;
        feedbackGlow.localScale = Vector3.one;
        feedbackAnimator.speed = 1;
    }

    public override void internalUpdate(float dt)
    {
        switch (_state)
        {
            case QteSliderStates.SlideTime:
                _stateTimer += dt;
                // Reaching _timeToMove fails the event; failedMove sets the state to End, so this
                // branch runs at most once per start.
                if (_stateTimer >= _timeToMove)
                {
                    failedMove();
                }
                else
                {
                    // Worked example: with _timeToMove 4 and _stateTimer 1, t is 0.25, so the glow
                    // scales to 0.75 wide and the animator runs at 1.25.
                    float t = _stateTimer / _timeToMove;
                    feedbackGlow.localScale = new Vector3(1-t, 1, 1);
                    feedbackAnimator.speed = 1 + t;
                }
                break;
        }

        _frameCounter++;
    }

    private void failedMove()
    {
        buttonAnimator.speed = 1;
        sliderFill.gameObject.SetActive(false);
        feedback.gameObject.SetActive(false);
        foreach (var element in extraFeedback)
            element.SetActive(false);
        slider.enabled = false;

        _qteBlock.ShowBadFeedback();
        _qteBlock.InflictLifeDamange();
        // The state changes to End before onEndQte runs, so later updates no longer count down.
        _state = QteSliderStates.End;
        _qteBlock.onEndQte(_qteNumber, false);
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.QteFailed);
    }

    private void correctMove()
    {
        buttonAnimator.speed = 1;
        sliderFill.gameObject.SetActive(false);
        feedback.gameObject.SetActive(false);
        foreach (var element in extraFeedback)
            element.SetActive(false);
        slider.enabled = false;

        _qteBlock.ShowGoodFeedback();
        _state = QteSliderStates.End;
        _qteBlock.onEndQte(_qteNumber, true);
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.QteSuccess);
    }

    public void onChangeSliderValue()
    {
        float delta = slider.value - _lastSliderValue;
        _lastSliderValue = slider.value;

        // Worked example: moving from 0 to 0.5 gives a delta of 0.5, above 0.1, so the slider
        // resets.
        if (delta > maxSliderClickSeparation)
        {
            slider.value = 0;
        }
        else if (delta > 0 && _frameCounter - _lastSliderChangeFrame == 1)
        {
            correctMove();
        }
        _lastSliderChangeFrame = _frameCounter;
    }
}
