/*
 * Shows a pop-up with the reward card for one movie episode part and offers to open the episode
 * collection scene or to close. Init writes the text keys and button callbacks into the model,
 * then calls the base Init. It then reads the part id from the model, spawns the episode card
 * under the content anchor and may hide the second button. Last, it caches the current hospital
 * controller, which the accept path hands to the new scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EpisodeRewardPopUpModel : PopUpModel
{
    /// <summary>
    /// Passed to the card together with the inspector debug values below.
    /// </summary>
    public bool EnabledFromDebugMenu = false;
    /// <summary>
    /// Key into MovieEpisodesDataMap. If the key is not found, no card is spawned.
    /// </summary>
    public string EpisodePartId = string.Empty;
    public EpisodeRewardPopUpModel() 
    {
        popUpIndex = PopUpSceneIndex.EpisodeRewardPopUp;
    }
}

public class EpisodeRewardPopUpController : PopUpController
{
    [Header("Debug configuration")]
    [SerializeField, Tooltip("Use the name as configured in the Movie Episode Spreadsheet. For example: EP01_PART01, EP02_PART01")]
    private string _debugEpisodeToTestName = "EP01_PART01";
    [SerializeField]
    private int _debugCurrentPiecesOwned = 1;
    [SerializeField]
    private int _debugLastPiecesOwned = 0;
    [SerializeField]
    private bool _debugForceEpisodeCompleteFlow = false;
    [SerializeField]
    private Transform _contentAnchor;
    [SerializeField]
    private float _timeToWaitPieceAnimation = 2f;

    private EpisodeRewardPopUpModel episodeRewardPopUpModel;
    private HospitalMainViewController _hospitalController;

    private const string c_popUpTitleKey = "VideoMenus/PopUp_EpisodeReward_Title";
    private const string c_popUpAcceptKey = "VideoMenus/PopUp_EpisodeReward_Button_Confirm";
    private const string c_popUpDeclineKey = "General/Message_Close";

    public override void Init(PopUpModel model)
    {
        // These are set before base.Init receives the model. Decline and force close both go to
        // the same close handler.
        model.titleTextKey = c_popUpTitleKey;
        model.buttonAcceptTextKey = c_popUpAcceptKey;
        model.buttonDeniedTextKey = c_popUpDeclineKey;
        model.onAcceptAction = onAcceptPopUpButton;
        model.onDeclineAction = onClosePopUpButton;
        model.onForceCloseAction = onClosePopUpButton;

        base.Init(model);

        // If the model is not an EpisodeRewardPopUpModel, `as` gives null, and both calls below
        // read EpisodePartId from it.
        episodeRewardPopUpModel = model as EpisodeRewardPopUpModel;

        initializeEpisodeAssets();
        initializeButtons();

        // This is null unless the current scene controller is a HospitalMainViewController. It is
        // read only when accept builds the collection scene model.
        _hospitalController = Singleton<SceneTransitionManager>.Instance.CurrentSceneController as HospitalMainViewController;
    }

    private void initializeButtons()
    {
        bool episodeCompleted = Singleton<ProfileManager>.Instance.LocalProfileData.isMovieEpisodeUnlockedWithPieces(episodeRewardPopUpModel.EpisodePartId);

        // Hides the second button when this part is already unlocked with pieces, or when the
        // profile reports exactly 1 for all pieces collected.
        if (episodeCompleted || Singleton<ProfileManager>.Instance.LocalProfileData.getMovieEpisodesAllPiecesCollected() == 1)  
        {
            _buttonObjects[1].gameObject.SetActive(false);
        }
    }

    private void initializeEpisodeAssets()
    {
        MovieEpisodesDataEntriesData movieEpisodesDataEntriesData = null;

        if (Singleton<DataManager>.Instance.MovieEpisodesDataMap.TryGetValue(episodeRewardPopUpModel.EpisodePartId, out movieEpisodesDataEntriesData))
        {
            // Loads the prefab at the entry's asset path. After parenting, position and scale are
            // reset so the card sits at the anchor at its own size.
            GameObject target = Instantiate(Resources.Load(movieEpisodesDataEntriesData.Episodeassetpath, typeof(GameObject))) as GameObject;
            target.transform.SetParent(_contentAnchor);
            target.transform.localPosition = Vector3.zero;
            target.transform.localScale = Vector3.one;

            EpisodeInfoCard infoCard = target.GetComponent<EpisodeInfoCard>();

            infoCard.setEpisodeInfoForRewardPopUp(episodeRewardPopUpModel.EpisodePartId, 
                                                    _timeToWaitPieceAnimation, 
                                                    episodeRewardPopUpModel.EnabledFromDebugMenu,
                                                    _debugForceEpisodeCompleteFlow,
                                                    _debugLastPiecesOwned,
                                                    _debugCurrentPiecesOwned);
        }
    }

    private void onAcceptPopUpButton()
    {
        Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();

        EpisodeCollectionSceneModel episodeCollectionSceneModel = new EpisodeCollectionSceneModel();
        episodeCollectionSceneModel.HospitalController = _hospitalController;

        // The loading overlay is shown first. This handler starts the scene add but does not close
        // the pop-up itself.
        StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.EpisodeCollectionScene, episodeCollectionSceneModel, true, false, false));
    }

    private void onClosePopUpButton()
    {
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }
}
