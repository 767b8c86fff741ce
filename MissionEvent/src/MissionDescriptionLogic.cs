/*
 * Controls the mission description panel for whichever mission entry button is currently selected.
 * setDescriptionButton swaps the selected entry and tells the previous one its description went
 * away. The action and debug buttons forward to that entry, and close and removeDescription clear
 * it. Research missions get the action button enabled only when CanTriggerMissionCallToAction
 * allows it. Callers fill the requirement, reputation and lock indicators. animateRewards claims
 * each visible reward in turn while input is blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MissionEvent;

public class MissionDescriptionLogic : MonoBehaviour
{
    /// <summary>
    /// Seconds waited after each visible reward is claimed in animateRewards.
    /// </summary>
    public float rewardAnimWaitTime = 0.83f;

    public Image background;
    public Text titleText;
    public Image titleIcon;
    public Text descriptionText;
    public GameObject roomGroup;
    public Text roomName;
    public GameObject timeGroup;
    public Text timeText;
    public GameObject grindTimer;
    public Text grindText;
    public Button button;
    public Text buttonText;
    public MissionStaffController missionStaffController;
    public Image rewardBackground;
    public Image rewardTitleBackground;
    public Text rewardText;
    public GameObject difficultyGroup;
    public Text difficultyText;
    public BriefSceneController.DifficultyImage[] operationDifficultyBackgrounds;
    public GameObject reputationGroup;
    public Text reputationText;
    public GameObject requirementsGroup;
    public GameObject rewardBox;
    public MissionRewardHelper[] missionRewards;
    public GameObject missionLockedContainer;
    public Text missionLockedText;
    public MissionDonationLogic donationContainer;

    [SerializeField]
    private GameObject _staffRequirementSuccess = null;
    [SerializeField]
    private GameObject _departmentRequirementSuccess = null;

    [SerializeField]
    private GameObject _staffRequirementFailed = null;
    [SerializeField]
    private GameObject _departmentRequirementFailed = null;

    [Header("Staff Boosts")]
    public StaffBoostHUDHandler[] _staffBoostRewardHandler;
    public StaffBoostHUDHandler _staffBoostTimeHandler;

    [Header("FTUE Configuration")]
    [SerializeField]
    private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread = null;

    /// <summary>
    /// Currently selected entry. onButtonClick and debugFinishMission use it without a null check,
    /// so an entry must be set before either runs.
    /// </summary>
    private MissionEntryButtonBase _buttonBase;

    protected const string c_lockedRequirementDescKey = "General/Min_Level_Required";

    /// <summary>
    /// Runs on every setDescriptionButton call, so each newly shown mission reapplies these
    /// deactivations.
    /// </summary>
    public void OverrideButtonsConfigurationForFTUE()
    {
        for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
        {
            _gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
        }
    }

	public void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital, false);
        
        removeDescription();
    }

    public void onButtonClick()
	{
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A, false);
		_buttonBase.onDescriptionClick();
	}

    /// <summary>
    /// A completed mission returns early and leaves the button's interactable state as it was. Main
    /// missions are looked up in MissionManager and event missions in MissionEventMissionManager.
    /// </summary>
    public void HandleResearchStartedStatus(MissionDataEntriesData missionData)
    {
        if (Singleton<MissionManager>.Instance.MissionHasBeenCompleted(missionData.Entryid))
        {
            // Ignore completed research missions
            return;
        }

        HandleResearchStartedStatus(missionData.OBJECTIVEFAMILY, missionData.Objectiveid);
    }

    public void HandleResearchStartedStatus(SecondaryMissionDataEntriesData missionData)
    {
        if (Singleton<MissionManager>.Instance.MissionHasBeenCompleted(missionData.Entryid))
        {
            // Ignore completed research missions
            return;
        }

        HandleResearchStartedStatus(missionData.OBJECTIVEFAMILY, missionData.Objectiveid);
    }

    public void HandleResearchStartedStatus(EventMissionDataEntriesData missionData)
    {
        if (Singleton<MissionEventMissionManager>.Instance.MissionHasBeenCompleted(missionData.Entryid))
        {
            // Ignore completed research missions
            return;
        }

        HandleResearchStartedStatus(missionData.OBJECTIVEFAMILY, missionData.Objectiveid);
    }

    /// <summary>
    /// Only research missions touch the button; for any other family its interactable state is left
    /// unchanged.
    /// </summary>
    public void HandleResearchStartedStatus(ObjectiveFamily objectiveFamily, string objectiveId)
    {
        if (MissionManager.isResearchMission(objectiveFamily))
        {
            bool canTriggerCallToAction = CanTriggerMissionCallToAction(objectiveFamily, objectiveId);

            button.interactable = canTriggerCallToAction;
        }
    }

    /// <summary>
    /// The checks run in order, and the first that passes wins. Non-research missions pass, as do
    /// research missions when no topic is active at all. When trees are not replayable, a topic
    /// already reset also passes. Otherwise the mission's own topic must be the active one and its
    /// data value must equal 1. For example, a research mission whose topic is inactive while
    /// another topic runs returns false.
    /// </summary>
    public bool CanTriggerMissionCallToAction(ObjectiveFamily objectiveFamily, string objectiveId)
    {
        // If it's not a research level mission, it's always good to go!
        // Proceed with normal flow
        if (!MissionManager.isResearchMission(objectiveFamily))
        {
            return true;
        }

        // If there are no active topics, we can start a level
        // Proceed with normal flow
        if (!Singleton<ResearchTopicManager>.Instance.IsAnyResearchTopicActive())
        {
            return true;
        }

        if(!Singleton<ResearchTopicManager>.Instance.AreTreesReplayable)
        {
            // Retrieve the research topic status for this research topic
            ResearchTopicStatus topicStatus = Singleton<ResearchTopicManager>.Instance.ResearchTopicStatus.TryGetValueWithDefaultReturn(objectiveId);

            if (topicStatus.HasBeenReset)
            {
                // Proceed with normal flow
                return true;
            }
        }

        return Singleton<ResearchTopicManager>.Instance.IsResearchTopicActive(objectiveId) &&
               MissionManager.getDataValue(objectiveFamily, objectiveId) == 1;
    }

	public void setDescriptionButton(MissionEntryButtonBase button)
	{
        // The outgoing entry is notified before being replaced, so two entries never both act as
        // the shown description.
        if (_buttonBase != null)
        {
            _buttonBase.descriptionRemoved();
        }
        
        _buttonBase = button;

        OverrideButtonsConfigurationForFTUE();
	}

	public void SetMissionRequirementStatus(bool staffFulfilled, bool departmentFulfilled, bool missionInProgress, bool missionFinished, 
		int[] mDataEnergyRequired, string[] mDataStaffStat, int[] mDataStaffStatLevel)
    {
        missionStaffController.RefreshStaffRequirements(missionInProgress, missionFinished, mDataEnergyRequired, mDataStaffStat, mDataStaffStatLevel);

		// A finished mission always shows both requirements as met, whatever the fulfilled flags
		// say. The staff controller is refreshed in either case.
		if (!missionFinished)
		{   
			_staffRequirementSuccess.gameObject.SetActive(staffFulfilled);
			_staffRequirementFailed.gameObject.SetActive(!staffFulfilled);

			_departmentRequirementSuccess.gameObject.SetActive(departmentFulfilled);
			_departmentRequirementFailed.gameObject.SetActive(!departmentFulfilled);
		}
		else
		{
			_staffRequirementSuccess.gameObject.SetActive(true);
			_staffRequirementFailed.gameObject.SetActive(false);

			_departmentRequirementSuccess.gameObject.SetActive(true);
			_departmentRequirementFailed.gameObject.SetActive(false);
		}
    }

    public void setReputationAmount(string reputationValue)
    {
        reputationGroup.gameObject.SetActive(true);
        reputationText.text = reputationValue;
    }

    /// <summary>
    /// Inactive rewards are skipped with no delay. With three visible rewards input stays off for
    /// about 3 × 0.83 + 0.5 ≈ 3 seconds. The button is not made interactable again at the end.
    /// Input is re-enabled, then DeactivateInput(true) is called, in that order.
    /// </summary>
    public IEnumerator animateRewards()
    {
        button.interactable = false;
        Singleton<InputManager>.Instance.DeactivateInput(false);

        for (int i = 0; i < missionRewards.Length; i++)
        {
            if (missionRewards[i].gameObject.activeInHierarchy)
            {
                missionRewards[i].claimReward();
                yield return new WaitForSeconds(rewardAnimWaitTime);
            }
        }

        yield return new WaitForSeconds(0.5f);

        Singleton<InputManager>.Instance.ActivateInput();
        Singleton<InputManager>.Instance.DeactivateInput(true);
    }

    public void removeDescription()
    {
        // Clearing the entry after notifying it keeps a later setDescriptionButton from notifying
        // it a second time.
        if (_buttonBase != null)
        {
            _buttonBase.descriptionRemoved();
            _buttonBase = null;
        }
        
        gameObject.SetActive(false);
    }

    public string getSelectedMissionId()
    {
        if (_buttonBase != null)
        {
            return _buttonBase.MissionId;
        }

        // An empty string means no mission is selected.
        return string.Empty;
    }

    public void setLockedInformation(bool isBlocked, int levelRequiredToUnlock = 0)
    { 
        missionLockedContainer.SetActive(isBlocked);

        // The text is only rewritten while blocked, with the required level as the format
        // argument; unblocking just hides the container.
        if (isBlocked)
            missionLockedText.text = string.Format(I2.Loc.ScriptLocalization.Get(c_lockedRequirementDescKey), levelRequiredToUnlock);
    }

    public void debugFinishMission()
    {
	    _buttonBase.debugFinishMission();
    }
}
