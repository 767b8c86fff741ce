/*
 * Runs the research topics window scene. InitSequence loads the scene model, hides the last
 * scene's camera, sets up the top bar, collects every research topic, refreshes unlock states and
 * sorts the list. It then runs the base init before attaching itself as data source for a
 * horizontal table. The table shows two topics per cell. The static HasFocus is set in OnFocus and
 * cleared when the cameras are switched off or the scene is disposed; list items poll it to time
 * their level-up animation. The research-tree update subscription made in InitSequence reloads the
 * table and is removed in OnDispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using System.Linq;

public class ResearchTopicsWindowSceneController : SceneController, ITableViewDataSource
{
    private ResearchTopicsWindowSceneModel _MySceneModel;

    [SerializeField]
    private HorizontalTableView _tableView;

    [SerializeField]
    private ResearchTopicListCellItem _cellPrefab;

    [SerializeField]
    private Animator sceneIntroAnimator;

    [SerializeField]
    private CustomSFXController backTransitionClickSfx;

    private List<ResearchTopicDataEntriesData> _topicsList;
    
    private int m_numInstancesCreated;

    public static event Action OnResearchTopicWindowFocus = () => {};
    
    public static bool HasFocus { get; private set; }

    public override IEnumerator InitSequence(SceneModel sceneModel)
    {
        _MySceneModel = sceneModel as ResearchTopicsWindowSceneModel;
        
        // In the editor a missing model is replaced by one with no hospital view, so
        // HandleTopBarState logs its error instead of configuring the bar.
        if (_MySceneModel == null && Application.isEditor)
        {
            _MySceneModel = new ResearchTopicsWindowSceneModel(null);
        }
        
        _sceneModel = _MySceneModel;
        
        Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

        HandleTopBarState(_MySceneModel.hospitalMainView);

        _topicsList = Singleton<DataManager>.Instance.ResearchTopicDataMap.Values.ToList();

        LocalProfileData profileData = Singleton<ProfileManager>.Instance.LocalProfileData;
        ResearchTopicValidator researchValidator = new ResearchTopicValidator(profileData);

        Singleton<ResearchTopicManager>.Instance.UpdateAllTopicStatesByUnlockStatus();

        // Order is: valid topics first, then lower player unlock level, then ordinal id. Example:
        // a valid level-5 topic sorts before an invalid level-1 one, and two valid level-3 topics
        // "002" and "010" sort "002" first.
        _topicsList.Sort((ResearchTopicDataEntriesData a, ResearchTopicDataEntriesData b) =>
        {
            bool aIsValid = Singleton<ResearchTopicManager>.Instance.IsResearchTopicValid(a.Entryid);
            bool bIsValid = Singleton<ResearchTopicManager>.Instance.IsResearchTopicValid(b.Entryid);

            var validityComparison = 0;
            if (aIsValid && !bIsValid)
            {
                validityComparison = -1;
            }
            else if (!aIsValid && bIsValid)
            {
                validityComparison = 1;
            }
            if (validityComparison != 0)
                return validityComparison;

            var playerLevelUnlockComparison = a.Playerlevelunlock - b.Playerlevelunlock;
            if (playerLevelUnlockComparison != 0)
                return playerLevelUnlockComparison;

            var idComparison = string.Compare(a.Entryid, b.Entryid, StringComparison.Ordinal);

            return idComparison;
        });

        // The base init finishes before the table gets its data source.
        yield return StartCoroutine(base.InitSequence(sceneModel));

        // An empty list disables the table rather than giving it a source with zero cells.
        if (_topicsList.Count > 0)
        {
            _tableView.dataSource = this;
        }
        else
        {
            GameLog.LogWarning("Unable to initialize list. Final Research Topics list is empty");
            _tableView.enabled = false;
        }

        Singleton<ResearchNodeManager>.Instance.OnUpdatedResearchTree += ReInitializeDataSource;

        if(sceneIntroAnimator != null)
        {
            sceneIntroAnimator.enabled = true;
        }
    }

    /// <summary>
    /// The topic id is ignored; the whole table reloads.
    /// </summary>
    private void ReInitializeDataSource(string topicId)
    {
        _tableView.ReloadData();
    }

    /// <summary>
    /// Handles the top bar state: Hide all except resources and leave to back button to enable back functionality.
    /// </summary>
    /// <param name="topBarController">Top bar controller.</param>
    private void HandleTopBarState(HospitalMainViewController topBarController)
    {
        if (topBarController != null)
        {
            topBarController.HudLogic.SetButtonGroupActivation(false, false, false);
            topBarController.DeselectLastRoom();
            topBarController.PlayerHudLogic.ToggleResourceItemsInfo(true);
        }
        else
        {
            GameLog.LogError("ResearchTopicWindow - Missing HospitalMainViewController. Unable to handle topbar visualization");
        }
    }

    /// <summary>
    /// Handles the back behaviour for the Research Topics window scene.
    /// </summary>
    public override void OnBackTransition()
    {
        // Back is ignored until init has finished and while the transition manager isn't available
        // for a transition.
        if (_isInitialized && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition())
        {
            if (backTransitionClickSfx != null)
            {
                backTransitionClickSfx.PlaySFX();
            }
            if (Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive())
            {
                Singleton<SceneTransitionManager>.Instance.CloseAllAditiveScenesNoFocus();
            }
        }
    }

    /// <summary>
    /// Focus handling for the Research Topic window.
    /// Takes care of the top bar especially.
    /// </summary>
    public override void OnFocus()
    {
        base.OnFocus();
        // Subscribers run before HasFocus becomes true.
        OnResearchTopicWindowFocus();
        HandleTopBarState(_MySceneModel.hospitalMainView);
        ResearchTopicsWindowSceneController.HasFocus = true;
    }

    public override void ToggleCamerasOnOff(bool state, params Camera[] camerasToIgnore)
    {
        base.ToggleCamerasOnOff(state, camerasToIgnore);

        // Only switching off clears focus; OnFocus is what sets it back.
        if (state == false)
        {
            ResearchTopicsWindowSceneController.HasFocus = false;
        }
    }

    /// <summary>
    /// Gets the cell for index in table view.
    /// </summary>
    /// <returns>The cell for index in table view.</returns>
    /// <param name="tableView">Table view.</param>
    /// <param name="index">Index.</param>
    public TableViewCell GetCellForIndexInTableView(TableViewBase tableView, int index)
    {
        // A reusable cell is used when there is one; otherwise a new one is instantiated and named
        // with a running count.
        ResearchTopicListCellItem cell = tableView.GetReusableCell(_cellPrefab.reuseIdentifier) as ResearchTopicListCellItem;

        if (cell == null)
        {
            cell = Instantiate(_cellPrefab);
            cell.name = "ResearchTopicListItem_" + (++m_numInstancesCreated);
        }

        if(_MySceneModel == null)
        {
            Debug.LogError("MySceneModel is null ... ???");
            Debug.Break();
        }

        // Each cell holds topics 2i and 2i+1: with 5 topics, cell 1 gets topics 2 and 3, and cell
        // 2 gets only topic 4.
        index *= 2;

        List<ResearchTopicDataEntriesData> topics = new List<ResearchTopicDataEntriesData>();
        topics.Add(_topicsList[index]);
       
        if(_topicsList.Count > index + 1)
        {
            topics.Add(_topicsList[index + 1]);
        }

        cell.Initialize(topics);

        return cell;
    }

    /// <summary>
    /// Gets the number of cells for table view.
    /// </summary>
    /// <returns>The number of cells for table view.</returns>
    /// <param name="tableView">Table view.</param>
    public int GetNumberOfCellsForTableView(TableViewBase tableView)
    {
        // Half the count rounded up, matching the two-per-cell layout: 5 topics give 3 cells, and
        // a null list gives 0.
        return _topicsList == null ? 0 : Mathf.CeilToInt(_topicsList.Count * 0.5f);
    }

    /// <summary>
    /// Gets the size for cell in table view.
    /// </summary>
    /// <returns>The size for cell in table view.</returns>
    /// <param name="tableView">Table view.</param>
    /// <param name="index">Index.</param>
    public Vector2 GetSizeForCellInTableView(TableViewBase tableView, int index)
    {
        // Width comes from the prefab's rect and height fills the table's content area.
        return new Vector2(((_cellPrefab.transform as RectTransform).rect.width), tableView.TableContentHeight);
    }

    public override IEnumerator OnDispose()
    {
        // The singleton may already be gone during teardown, so the unsubscribe is guarded.
        if (Singleton<ResearchNodeManager>.Instance != null)
        {
            Singleton<ResearchNodeManager>.Instance.OnUpdatedResearchTree -= ReInitializeDataSource;
        }

        ResearchTopicsWindowSceneController.HasFocus = false;
        return base.OnDispose();
    }
}
