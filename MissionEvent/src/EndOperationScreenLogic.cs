/*
 * Shows the end-of-operation screen with the localized operation title and optional win or fail
 * music, then calls finishOperationPart on the BriefSceneController when the player presses
 * continue or after a fixed delay, whichever comes first. Init must run first so the screen starts
 * hidden and the controller reference is set, since both exit paths use it. ToggleScreen switches
 * the canvas and the animator object together and refreshes the localized title each time the
 * screen opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndOperationScreenLogic : MonoBehaviour
{

    // Screen Info
    [SerializeField]
    private Canvas endOperationScreenCanvas;
    public GameObject EndOperationScreenGO { get { return endOperationScreenAnimator.gameObject; } }

    [SerializeField]
    private Animator endOperationScreenAnimator;

    [SerializeField]
    private Text operationTitle;

    [SerializeField]
    private Text _screenTitle;
    [I2.Loc.TermsPopup]
    [SerializeField]
    private string _screenTitleReward;

    // Image
    [SerializeField]
    private Image operationImage;

    // Loader
    [SerializeField]
    private AssetLoaderAsyncOperation loader;

    private BriefSceneController _sceneController;

    /// <summary>
    /// Recorded by ShowEndOperationScreen so the continue button can report which result was closed
    /// to analytics.
    /// </summary>
    private bool _playerWon;

    /// <summary>
    /// Seconds the screen stays up before advancing on its own; with the default 3,
    /// finishOperationPart is called 3 seconds after opening unless continue is pressed first.
    /// </summary>
    [SerializeField]
    private float _nextScreenDelay = 3;

    // Use this for initialization
    public void Init(BriefSceneController sc)
    {
        ToggleScreen(false);
        _sceneController = sc;
    }

    public void OnLocalizeTitleScreen()
    {
        if (_screenTitle != null)
        {
            // The localized term passes through ParsePlayerAndHospitalName before display; nothing
            // happens when no title Text is assigned.
            _screenTitle.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(_screenTitleReward));
        }
    }

    public void OnContinueButton()
    {
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectSurgery, false);
        // Stopping the pending auto-advance coroutine makes finishOperationPart run once here
        // rather than again when the delay expires.
        StopAllCoroutines();
        ToggleScreen(false);
        _sceneController.finishOperationPart();

        string uiName = !_playerWon ? "FAIL_001" : "SUCC_001";
        Singleton<AnalyticsManager>.Instance.UiElement(uiName);
    }

    public void ShowEndOperationScreen(OperationsMainDataEntriesData operationData, bool playerWon, bool wasSurgeryCompleted)
    {
        operationTitle.text = I2.Loc.ScriptLocalization.Get(operationData.Brieftitle);

        _playerWon = playerWon;

        // Result music replaces the current track only when the surgery finished and the
        // controller supplies a clip for this outcome.
        if(wasSurgeryCompleted)
        {
            AudioClip endSurgeryAudio = playerWon ? _sceneController._finishedCompleteSurgeryMusic : _sceneController._failedCompleteSurgeryMusic;

            if(endSurgeryAudio != null)
            {
                Singleton<AudioManager>.Instance.StopCurrentMusic();
                Singleton<AudioManager>.Instance.PlayMusic(endSurgeryAudio);
            }
        }

        ToggleScreen(true);

        // Starts the auto-advance timer that OnContinueButton cancels if the player continues
        // first.
        StartCoroutine(DelayedNextScreenLoad(_nextScreenDelay));
    }

    IEnumerator DelayedNextScreenLoad(float delay)
    {
        yield return new WaitForSeconds(delay);

        ToggleScreen(false);
        _sceneController.finishOperationPart();
    }

    IEnumerator SetOpImage(AssetLoaderAsyncOperation screenLoader, Image targetImg, string opImgPath, string opImgBundleName)
    {
        yield return StartCoroutine(screenLoader.DoLoadAssetIntoImage(targetImg, opImgPath, opImgBundleName));
    }

    private void ToggleScreen(bool enable)
    {
        endOperationScreenCanvas.enabled = enable;
        endOperationScreenAnimator.gameObject.SetActive(enable);

        if (enable)
            OnLocalizeTitleScreen();
    }

}
