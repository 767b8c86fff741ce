/*
 * Shows one research topic slot in the topics list. Initialize reads the topic's live status from
 * ResearchTopicManager, fills in the title, level, completion text and bar, then calls Show, which
 * picks the available, locked or completed look from that status. Coroutines run on the
 * ResearchTopicManager singleton, not on this item: one plays a level-up animation once the topics
 * view is on screen or focused, another sets animator flags once the animator is ready. OnClick
 * opens the topic's tree and depends on the status that Initialize stored.
 */
using System.Collections;
using I2.Loc;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class ResearchTopicListItem : MonoBehaviour
{
    private const string RESEARCH_TOPIC_LEVEL_LOC_KEY = "Research/Topic_Level_Title";

    private ResearchTopicDataEntriesData _researchTopic;
    private ResearchTopicStatus _researchLiveData;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text level;

    [SerializeField]
    private Text completedPercent;

    [SerializeField]
    private CanvasGroup availableCanvasGroup, lockedCanvasGroup, completedCanvasGroup;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Slider progressBar;
    
    [SerializeField]
    private Button button;

    private bool _waitForTopicOnFocus = false;
    
    private void Awake()
    {
        if(animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Initializes the list item.
    /// </summary>
    /// <param name="researchTopicData">Research topic data model.</param>
    public void Initialize( ResearchTopicDataEntriesData researchTopicData)
    {
        if (researchTopicData != null)
        {
            _researchTopic = researchTopicData;
            // A topic with no status reads as a new one: dormant, at tree level 1.
            _researchLiveData = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(_researchTopic.Entryid, new ResearchTopicStatus { id = _researchTopic.Entryid });

            int treeLevel = _researchLiveData.treeLevel;

            title.text = LocalizationManager.GetTermTranslation(researchTopicData.Title);
            string topicLevelText = LocalizationManager.GetTermTranslation(RESEARCH_TOPIC_LEVEL_LOC_KEY);
            // The localized level term is a format string whose {0} gets the tree level, so level
            // 3 fills in 3.
            this.level.text = string.Format(topicLevelText, treeLevel);

            Vector2 completion = Singleton<ResearchTopicManager>.Instance.GetTreeAbsoluteCompletion(_researchTopic.Entryid);
            // Shows completed over total for the tree, e.g. x = 4 and y = 10 gives "4/10".
            completedPercent.text = string.Format("{0}/{1}", completion.x, completion.y);
            // Scales a 0–100 percentage down to a fraction, so 40 becomes 0.4 on the bar.
            progressBar.value = Singleton<ResearchTopicManager>.Instance.GetTreeAbsoluteCompletionPercentage(_researchTopic.Entryid) * 0.01f;

            // Show reads _researchLiveData, so it must run after the status lookup above.
            Show(true);

            if (_researchTopic != null)
            {
                // For this one topic id, a GodBox display is requested whose callback opens this
                // topic's tree through OnClick.
                if (_researchTopic.Entryid == "008")
                {
                    Singleton<GodBoxManager>.Instance.RequestGodBoxDisplay(GodBoxID.ResearchTree, string.Empty, () =>
                    {
                        OnClick();
                    });
                }
            }

            // The recently-reset mark is cleared right after the animation starts, so the next
            // Initialize of this topic does not replay it.
            if (Singleton<ResearchTopicManager>.Instance.HasTopicBeenRecentlyReset(_researchTopic.Entryid))
            {
                LevelUpAnimation();
                Singleton<ResearchTopicManager>.Instance.RemoveTopicAsRecentlyReset(_researchTopic.Entryid);
            }
        }
        else
        {
            Show(false);
        }

        // An empty slot has no topic to check.
        if (researchTopicData != null && !Singleton<ResearchTopicManager>.Instance.AreTreesReplayable && _researchLiveData.HasBeenReset)
        {
            button.interactable = false;
        }
    }

    /// <summary>
    /// Level up animation.
    /// </summary>
    private void LevelUpAnimation()
    {
        // Running on the manager keeps the coroutine alive while it waits, whatever the active
        // state of this list item.
        Singleton<ResearchTopicManager>.Instance.StartCoroutine(LevelUpAnimationRoutine());
    }

    private bool IsOnTopicsView() => 
        Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.MedicalResearchScene;

    /// <summary>
    /// Level up animation coroutine that waits until the topics view is on screen or has focus.
    /// </summary>
    /// <returns>Returns coroutine enumerator.</returns>
    private IEnumerator LevelUpAnimationRoutine()
    {
        // Checks once per frame and goes on as soon as either the topics scene is the last one on
        // screen or the topics window has focus.
        while (!IsOnTopicsView() && !ResearchTopicsWindowSceneController.HasFocus)
        {
            yield return null;
        }
        // Input stays off for the one-second animation and comes back on afterwards.
        Singleton<InputManager>.Instance.DeactivateInput();
        animator.SetTrigger("LevelUp");
        yield return new WaitForSeconds(1f);
        Singleton<InputManager>.Instance.ActivateInput();
        _waitForTopicOnFocus = false;
    }

    private void Show(bool visible)
    {
        if (!visible)
        {
            availableCanvasGroup.alpha = 0f;
            lockedCanvasGroup.alpha = 0f;

            availableCanvasGroup.interactable = false;
            lockedCanvasGroup.interactable = false;

            availableCanvasGroup.blocksRaycasts = false;
            lockedCanvasGroup.blocksRaycasts = false;
        }
        else
        {
            availableCanvasGroup.alpha = 1f;
            // A dormant topic shows the locked overlay and can't be used; any other state shows
            // the available group. In both groups blocksRaycasts follows interactable.
            availableCanvasGroup.interactable = _researchLiveData.state != ResearchTopicStates.Dormant;
            availableCanvasGroup.blocksRaycasts = availableCanvasGroup.interactable;

            lockedCanvasGroup.alpha = _researchLiveData.state == ResearchTopicStates.Dormant ? 1f : 0f;
            lockedCanvasGroup.interactable = _researchLiveData.state == ResearchTopicStates.Dormant;
            lockedCanvasGroup.blocksRaycasts = lockedCanvasGroup.interactable;

            // The completed overlay and its animator flag are only handled when trees are not
            // replayable; otherwise completedCanvasGroup keeps its current alpha.
            if (!Singleton<ResearchTopicManager>.Instance.AreTreesReplayable)
            {
                if (_researchLiveData.HasBeenReset)
                {
                    completedCanvasGroup.alpha = 1f;
                    Singleton<ResearchTopicManager>.Instance.StartCoroutine(WaitAndSetAnimatorFlag("Completed", true));
                    // A reset topic overrides what Initialize set: the fraction text is cleared
                    // and the bar is filled to its maximum.
                    completedPercent.text = string.Empty;
                    progressBar.value = progressBar.maxValue;
                }
                else
                {
                    Singleton<ResearchTopicManager>.Instance.StartCoroutine(WaitAndSetAnimatorFlag("Completed", false));
                    completedCanvasGroup.alpha = 0f;
                }
            }
        }
    }

    private IEnumerator WaitAndSetAnimatorFlag(string flag, bool value)
    {
        // Setting the flag before the animator is initialized would not take hold, so this waits
        // one frame at a time.
        while (!animator.isInitialized)
        {
            yield return null;
        }

        animator.SetBool(flag, value);
    }

    public void OnClick()
    {
        // Same rule that Initialize uses to disable the button: a reset topic can't be reopened
        // unless trees are replayable.
        if(!Singleton<ResearchTopicManager>.Instance.AreTreesReplayable && _researchLiveData.HasBeenReset)
        {
            return;
        }
        Singleton<ResearchTopicManager>.Instance.StartCoroutine(Singleton<ResearchTopicManager>.Instance.OpenResearchTreeSceneByTopicId(_researchLiveData.id));
    }
}
