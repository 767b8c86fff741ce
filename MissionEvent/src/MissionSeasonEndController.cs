/*
 * Season-end pop-up that shows the completed season and, if one exists, the next one. Init fills
 * the pop-up model, routes every close path to one handler, and starts a coroutine. The coroutine
 * sets the titles, loads both banners asynchronously, waits each frame until they finish, and then
 * fires an animator trigger that depends on whether a new season exists.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class MissionSeasonEndController : PopUpController
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Text _titleSeasonNew;
    [SerializeField]
    private Image _bannerSeasonNew;
    [SerializeField]
    private Image _bannedSeasonFinished;
    [SerializeField]
    private GameObject _facebookButton;

    [SerializeField]
    private AssetLoaderAsyncOperation _loaderSeasonFinished;
    [SerializeField]
    private AssetLoaderAsyncOperation _loaderSeasonNew;

    private MissionSeasonEndPopUpModel _seasonEndModel;
    private const string c_popUpTitleKey = "MissionSeasons/Title_Season_Completed";
    private const string c_popUpAcceptKey = "General/Message_Next";
    private const string c_triggerAnimNewSeason = "HasNewSeason";
    private const string c_triggerAnimNoSeason = "NoMoreSeasons";

    //Debug data
    [Header("Debug configuration")]
    [SerializeField]
    [Tooltip("Use the name as configured in the Season Episodes Spreadsheet. For example: S000, S001")]
    private string _debugSeasonFinishedName = "S000";
    [SerializeField]
    [Tooltip("Use the name as configured in the Season Episodes Spreadsheet. For example: S000, S001. If empty, assumes there is no new season available.")]
    private string _debugSeasonNewName = "S001";

    /// <summary>
    /// The keys and actions are set on the model before base.Init so the base pop-up builds its
    /// title and buttons from them.
    /// </summary>
    public override void Init(PopUpModel model)
    {
        model.titleTextKey = c_popUpTitleKey;
        model.buttonAcceptTextKey = c_popUpAcceptKey;
        model.onAcceptAction = onClosePopUpButton;
        model.onDeclineAction = onClosePopUpButton;
        model.onForceCloseAction = onClosePopUpButton;

        base.Init(model);
        
        // If the model is not a MissionSeasonEndPopUpModel, this is null.
        _seasonEndModel = model as MissionSeasonEndPopUpModel;
        _facebookButton.SetActive(false);

        StartCoroutine(initSeasonConfiguration());
    }

    private IEnumerator initSeasonConfiguration()
    {
        bool hasNewSeason = _seasonEndModel.NewSeason != null;

        // The localized title text is used as a format string, with the finished season's title
        // inserted into its placeholder.
        _titleText.text = string.Format(_titleText.text, I2.Loc.ScriptLocalization.Get(_seasonEndModel.FinishedSeason.Title));

        _loaderSeasonFinished.LoadAssetIntoImage(_bannedSeasonFinished, _seasonEndModel.FinishedSeason.Imgpathseasoncompletebanner);

        if (hasNewSeason)
        {
            _titleSeasonNew.text = I2.Loc.ScriptLocalization.Get(_seasonEndModel.NewSeason.Title);
            _loaderSeasonNew.LoadAssetIntoImage(_bannerSeasonNew, _seasonEndModel.NewSeason.Imgpathseasoncompletebanner);
        }

        // The new-season loader is only awaited when there is a new season; otherwise only the
        // finished banner holds the animation back.
        while (!_loaderSeasonFinished.IsDone || (hasNewSeason && !_loaderSeasonNew.IsDone))
        {
            yield return null;
        }

        if(hasNewSeason)
        {
            _animator.SetTrigger(c_triggerAnimNewSeason);
        }
        else
        {
            _animator.SetTrigger(c_triggerAnimNoSeason);
        }
    }

    private void checkForDebugConfigurationOverride()
    {
        // A debug-flagged model gets its seasons replaced by the names set in the Inspector; an
        // empty new-season name leaves NewSeason unchanged.
        if (_seasonEndModel.EnabledFromDebugMenu)
        {
            _seasonEndModel.FinishedSeason = Singleton<DataManager>.Instance.MissionSeasonsDataMap[_debugSeasonFinishedName];

            if (!string.IsNullOrEmpty(_debugSeasonNewName))
            {
                _seasonEndModel.NewSeason = Singleton<DataManager>.Instance.MissionSeasonsDataMap[_debugSeasonNewName];
            }
        }
    }

    private void onClosePopUpButton()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }
}
