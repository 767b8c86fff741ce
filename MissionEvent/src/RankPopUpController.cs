/*
 * Shows the level-up popup. Init reads a RankPopUpModel, sets the title, refreshes the rank view,
 * plays the entry animation that matches where the popup was opened from, and turns on the reward
 * widgets for the new level. Both accept and forced close go through closePopupAction. Its
 * _closedPopup guard makes the follow-up work run once per popup instance: tutorial analytics, the
 * queued season-end popup, and the billboard and offer button refresh. _tutorialStepStartTime is
 * captured in Init and read when closing.
 */
using System;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class RankPopUpController : PopUpController
{
    /// <summary>
    /// One reward widget set up in the inspector. SetRewardObjectInfo matches it by RewardType and,
    /// for training cards, also by RewardTrainingType.
    /// </summary>
    [Serializable]
    public struct RankReward
    {
        public GameObject RewardObject;
        public Text RewardText;
        public MissionRewardType RewardType;

        [Tooltip("Set to invalid value MAX when it's not a training card reward.")]
        public TrainingItemTypes RewardTrainingType;
    }

    private RankPopUpModel _popUpModel;
    
    [SerializeField] private Animator _entryAnimation;
    [SerializeField] private GameObject _staffRefillRankReward;
    [SerializeField] private RankReward[] _possibleRankReward;
    [SerializeField] private PlayerRankView _rankView;
    [SerializeField] private AssetLoaderAsyncOperation _loader;

    [SerializeField, TermsPopup] private string _levelUpTitle;

    private bool _closedPopup;
    private DateTime _tutorialStepStartTime = DateTime.MinValue;

    public override void Init(PopUpModel model)
    {
        // Init expects a RankPopUpModel; any other model gives null here.
        _popUpModel = model as RankPopUpModel;
        _titleText.text = ScriptLocalization.Get(_levelUpTitle);

        _rankView.Init(_loader, false);
        _rankView.ForceRefreshAppareanceFromStartNextRank();

        // Uses the tally animation when opened from the tally screen, and the top-bar animation
        // otherwise.
        _entryAnimation.SetTrigger(!_popUpModel.FromTallyScreen ? "TopBarTrigger" : "TallyTrigger");

        if (_popUpModel.HasRankUp)
        {
            _rankView.ExecuteRankUpIconAnimation();
        }

        InitializeRewardObjects();

        // The start time is recorded only when tutorial step reporting is possible; otherwise it
        // stays DateTime.MinValue.
        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil())
        {
            _tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
        }
    }
    
    public override void OnAcceptButton()
    {
        base.OnAcceptButton();
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A);
        closePopupAction();
    }

    /// <summary>
    /// Plays the claim sound instead of the accept sound, but closes through the same guarded path.
    /// </summary>
    public override bool OnForcedClose()
    {
        base.OnForcedClose();

        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonClaim);
        closePopupAction();
        return false;
    }

    public void closePopupAction()
    {
        if (!_closedPopup)
        {
            _closedPopup = true;
            checkForTutorialStepEvent();

            Singleton<MissionManager>.Instance.checkForQueuedSeasonEndPopUp();

            if (Singleton<MissionManager>.Instance.HospitalController != null)
            {
                Singleton<MissionManager>.Instance.HospitalController.RefreshBillboard();
                Singleton<MissionManager>.Instance.HospitalController.HudLogic.refreshPopupOfferButtonState();
            }
        }
    }

    /// <summary>
    /// Reports the level-up tutorial step only when the player is at level 2. The time since Init
    /// is sent as the duration.
    /// </summary>
    private void checkForTutorialStepEvent()
    {
        if (Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level == 2)
        {
            TimeSpan timeToLevelUp = Singleton<TimeManager>.Instance.CurrentTime - _tutorialStepStartTime;
            Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("016", "LevelUp", "015", "PolypSurgery", timeToLevelUp);
        }
    }


    /// <summary>
    /// All reward widgets start hidden, and only those matching the new level's rewards are shown.
    /// Rewardtypes and Rewards are paired by index. If the level has no data entry, every widget
    /// stays hidden and the staff-refill widget keeps its prior state.
    /// </summary>
    private void InitializeRewardObjects()
    {
        for (int i = 0; i < _possibleRankReward.Length; i++)
        {
            _possibleRankReward[i].RewardObject.SetActive(false);
        }

        PlayerLevelEntriesData levelData;
        if (Singleton<DataManager>.Instance.PlayerLevelDataMap.TryGetValue(_popUpModel.CurrentPlayerRankAndLevel.Level, out levelData))
        {
            for (int j = 0; j < levelData.Rewardtypes.Length; j++)
            {
                MissionRewardType rewardType = Constants.ParseEnum<MissionRewardType>(levelData.Rewardtypes[j]);
                SetRewardObjectInfo(rewardType, levelData.Rewards[j]);
            }
            if (levelData.Refillstaff)
            {
                _staffRefillRankReward.SetActive(true);
            }
            else
            {
                _staffRefillRankReward.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For a training card, the card id is looked up to find its item type. The first widget with a
    /// matching reward type, and a matching training type when the card was found, shows the parsed
    /// amount. An unknown card id keeps Max, so the first TrainingCardEntry widget matches.
    /// </summary>
    private void SetRewardObjectInfo(MissionRewardType type, string rewardIndex)
    {
        TrainingItemTypes trainingRewardType = TrainingItemTypes.Max;
        if (type == MissionRewardType.TrainingCardEntry)
        {
            TrainingCardEntriesData trainingCardEntriesData = null;
            if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(rewardIndex, out trainingCardEntriesData))
            {
                trainingRewardType = trainingCardEntriesData.TRAININGITEMTYPES;
            }
        }

        for (int i = 0; i < _possibleRankReward.Length; i++)
        {
            if (_possibleRankReward[i].RewardType == type)
            {
                if (trainingRewardType != TrainingItemTypes.Max && _possibleRankReward[i].RewardTrainingType != trainingRewardType)
                {
                    // Not our training-card reward entry. Go on.
                    continue;
                }

                _possibleRankReward[i].RewardObject.SetActive(true);
                _possibleRankReward[i].RewardText.text = MissionManager.ParseRewardAmount(type, rewardIndex).ToString();
                break;
            }
        }
    }
}
