/*
 * Shows one timed character message at a time on a HUD canvas, looking up its text, icon and
 * active time in DataManager by message id. ShowMessage and CloseMessage each cancel any running
 * routine, hide the canvas, force the animator to idle and start their own coroutine, which clears
 * _messageRoutine when it completes. Update drives timing: it closes a message once its active
 * time has elapsed and releases a queued message when nothing is shown or the current one has been
 * up for more than 1.5 seconds. changeCamera picks which HUD camera the canvas renders through.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SurgeryMessageSystemLogic : MonoBehaviour
{
    [Header("Message references")]
    [SerializeField]
    private Canvas _messageCanvas;

    [SerializeField]
    private Animator _messageAnimator;

    [SerializeField]
    private AnimationClip _entryAnimation;

    [SerializeField]
    private AnimationClip _exitAnimation;

    [SerializeField]
    private Image _characterImage;

    [SerializeField]
    private Text _messageLabel;

    [SerializeField]
    private Camera _operationHudCamera;

    [SerializeField]
    private Camera _qteHudCamera;

	[SerializeField]
	private AssetLoaderAsyncOperation _loader;

    /// <summary>
    /// True from the show trigger until the exit animation has finished, so it stays true while the
    /// hide animation plays.
    /// </summary>
    private bool _messageIsDisplayed;

    /// <summary>
    /// Active time of the current message in seconds; zero or less means Update never closes it on
    /// its own.
    /// </summary>
    private float _currentMessageTime;
    private float _currentMessageTimer;

    private string _nextMessage = string.Empty;

    private Coroutine _messageRoutine;
    /// <summary>
    /// Set by QueueMessage and cleared by ForceCloseMessage or when Update passes _nextMessage to
    /// ShowMessage; a second QueueMessage before that replaces the first id.
    /// </summary>
    private bool _hasNextMessage;

    private const string c_showMessageTrigger = "ShowMessage";
    private const string c_hideMessageTrigger = "HideMessage";
    private const string c_forceIdleTrigger = "ForceIdle";

    public bool MessageIsDisplayed { get { return _messageIsDisplayed; } }

    private void Awake()
    {
        _messageCanvas.enabled = false;
    }

    public void QueueMessage(string messageIdEntry)
    {
        _hasNextMessage = true;
        _nextMessage = messageIdEntry;
    }

    public void ShowMessage(string messageIdEntry)
    {
        // Interrupting a running routine leaves the canvas hidden and the animator idle, so the
        // new routine starts from a known state.
        if (_messageRoutine != null)
        {
            GameLog.LogWarning("System message is already processing data!! Cancelling current message!");
            StopCoroutine(_messageRoutine);
            _messageCanvas.enabled = false;
            _messageIsDisplayed = false;
            _messageAnimator.SetTrigger(c_forceIdleTrigger);
        }

        _messageRoutine = StartCoroutine(ShowMessageRoutine(messageIdEntry));
    }

    public void ForceCloseMessage()
    {
        // Dropping the queued message keeps Update from opening it right after this close.
        _hasNextMessage = false;
        CloseMessage();
    }

    public void CloseMessage()
    {
        if (_messageRoutine != null)
        {
            GameLog.LogWarning("System message is already processing data!! Cancelling current message!");
            StopCoroutine(_messageRoutine);
            _messageCanvas.enabled = false;
            _messageIsDisplayed = false;
            _messageAnimator.SetTrigger(c_forceIdleTrigger);
        }

        _messageRoutine = StartCoroutine(CloseMessageRoutine());
    }

    private IEnumerator ShowMessageRoutine(string messageIdEntry)
    {
        SurgeryMessageCommonData data;
        if (Singleton<DataManager>.Instance.SurgeryMessageCommonDataMap.TryGetValue(messageIdEntry, out data))
        {
            // Resetting here keeps the previous message's active time from triggering an
            // auto-close while the old message exits and the icon loads.
            _currentMessageTimer = 0;

            // A message already on screen plays its exit animation before the new one replaces it.
            if (_messageIsDisplayed)
            {
                _messageAnimator.SetTrigger(c_hideMessageTrigger);
                yield return new WaitForSeconds(_exitAnimation.length);
                _messageCanvas.enabled = false;
                _messageIsDisplayed = false;
            }

			// The character icon is loaded only when the data's bundle name is the literal "None";
			// otherwise the previous sprite stays on the image.
			if (data.Charactericonabundle == "None") {
				_loader.Init (data.Charactericonname, "None", true);

				while (!_loader.IsDone) {
					yield return null;
				}

				if (_loader.LoadedObject == null) {
					GameLog.Log ("Missing asset for surgery message!! " + data.Charactericonname);
				} else {
					Texture2D image = _loader.LoadedObject as Texture2D;
					_characterImage.sprite = Sprite.Create (image, new Rect (0, 0, image.width, image.height), Vector2.zero);
				}
			}
            _messageLabel.text = Constants.ParsePlayerAndHospitalName(I2.Loc.ScriptLocalization.Get(data.Messagedialogkey));

            _currentMessageTime = data.Messageactivetime;
            // Counting restarts after loading, so an active time of 4 closes the message 4 seconds
            // after the show trigger.
            _currentMessageTimer = 0;

            // Display element
            _messageCanvas.enabled = true;

            _messageIsDisplayed = true;

            _messageAnimator.SetTrigger(c_showMessageTrigger);

            yield return new WaitForSeconds(_entryAnimation.length);
            _messageRoutine = null;
        }
        else
        {
            // A missing id shows nothing and leaves the current display state as it was.
            GameLog.LogError("There's no data for message entry: " + messageIdEntry);

            _messageRoutine = null;
            yield return null;
        }
    }

    private IEnumerator CloseMessageRoutine()
    {
        // Closing when nothing is shown only logs and ends at once.
        if(!_messageIsDisplayed)
        {
            GameLog.Log("_messageIsDisplayed is false!!");
            yield break;
        }

        _messageAnimator.SetTrigger(c_hideMessageTrigger);
        yield return new WaitForSeconds(_exitAnimation.length);

        // Hide element
        _messageCanvas.enabled = false;

        _messageIsDisplayed = false;
        _messageRoutine = null;
    }

    private void Update()
    {
        _currentMessageTimer += Time.deltaTime;
        if (_messageIsDisplayed && _currentMessageTime > 0 && _currentMessageTimer >= _currentMessageTime)
        {
            // Zeroing the time keeps Update from calling CloseMessage again every frame while the
            // exit animation runs and _messageIsDisplayed is still true.
            _currentMessageTime = 0;
            CloseMessage();
        }

        if(_hasNextMessage)
        {
            // With a message on screen, the queued one waits until the current message has been up
            // more than 1.5 seconds; ShowMessageRoutine then plays the exit animation first.
            if(!_messageIsDisplayed || _currentMessageTimer > 1.5f)
            {
                _hasNextMessage = false;
                ShowMessage(_nextMessage);
            }
        }
    }

    /// <summary>
    /// The canvas renders through the QTE HUD camera when isQte is true and through the operation
    /// HUD camera otherwise.
    /// </summary>
    public void changeCamera(bool isQte)
    {
        _messageCanvas.worldCamera = isQte ? _qteHudCamera : _operationHudCamera;
    }
}
