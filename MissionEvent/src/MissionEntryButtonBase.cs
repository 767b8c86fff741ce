/*
 * Drives one row of a mission list and its link to a description panel (MissionDescriptionLogic)
 * that the row fills when selected. It holds serialized references to the row's widgets, plus the
 * mission id, list index, colors, call-to-action sprite and staff requirement lists that a
 * subclass fills in. OnSelect marks the row as showing the panel, activates the panel, hands the
 * row to it and subscribes setRewardsAndTimesWithBonuses to the consumable manager's campaign end
 * event. descriptionRemoved and OnDestroy remove that subscription. updateLockedState applies the
 * player-level lock to the row and passes it to the panel only while the panel is showing this
 * row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionEntryButtonBase : MonoBehaviour
{
    [SerializeField]
    protected Button _button;
    [SerializeField]
    protected Text _descriptionText;
    [SerializeField]
    protected Image _callToActionIcon;
    [SerializeField]
    protected GameObject _newOverlay;
    [SerializeField]
    protected Slider _slider;
    [SerializeField]
    protected Text _missiontype;
    [SerializeField]
    protected Image _buttonBackground;
    [SerializeField]
    protected Image _buttonBorder;
    [SerializeField]
    protected Image _magnifierButton;
    [SerializeField]
    protected GameObject _selectedGroup;
    [SerializeField]
    protected GameObject _activeButtonSymbol;
    [SerializeField]
    protected GameObject _claimButtonSymbol;
    [SerializeField]
    protected GameObject _inProgress;

    [Header("Locked Section")]
    [SerializeField]
    protected GameObject _lockedDescriptionContainer;
    [SerializeField]
    protected Text _lockedDescriptionTxt;

    [Header("Main Missions Section")]
    [SerializeField]
    protected GameObject _mainMissionSymbol;
    [SerializeField]
    protected Image _mainMissionBackground;

    [Header("Control Variables")]
    [SerializeField]
    protected MissionRequirementsController _requirementsGroup;
    protected string _missionId;
    protected MissionMainCanvasLogic _uiController;
    protected int _listIdx;

    protected Color _bgColor;
    protected Color _borderColor;

    protected MissionDescriptionLogic _missionDescriptionLogic;

    /// <summary>
    /// True from OnSelect until descriptionRemoved; while set, lock changes are also pushed to the
    /// description panel.
    /// </summary>
    protected bool _isShowingDescription;
    /// <summary>
    /// Index-aligned with _staffStatNeeded: a subclass clears and refills both together, one entry
    /// per required staff slot.
    /// </summary>
    protected List<StaffCategory> _staffCategoryNeeded = new List<StaffCategory>();
    protected List<TrainingItemTypes> _staffStatNeeded = new List<TrainingItemTypes>();

    /// <summary>
    /// Accumulates frame time in a subclass Update, which polls mission state each time it reaches
    /// _updateTime (half a second).
    /// </summary>
    protected float _timer = 0;

    protected float _updateTime = 0.5f;

    protected const string c_lockedMissionTypeKey = "General/Message_Locked";
    protected const string c_lockedRequirementButtonKey = "General/Message_Locked";
    /// <summary>
    /// Used as a format string whose single argument is the required player level.
    /// </summary>
    protected const string c_lockedRequirementDescKey = "General/Min_Level_Required";
    protected Sprite _ctaIcon;

    /// <summary>
    /// Last lock value given to updateLockedState; a subclass reads it to hide staff and
    /// requirement widgets on locked missions.
    /// </summary>
    protected bool _isLockedByLevel;

    public string MissionId
    {
        get
        {
            return _missionId;
        }
    }

    public int ListIdx
    {
        get
        {
            return _listIdx;
        }
    }

    public List<StaffCategory> StaffCategoryNeeded
    {
        get
        {
            return _staffCategoryNeeded;
        }
    }

    public List<TrainingItemTypes> StaffStatNeeded
    {
        get
        {
            return _staffStatNeeded;
        }
    }

    /// <summary>
    /// Removes the campaign-end handler so the event holds no handler for a destroyed row; the null
    /// check covers a manager instance that no longer exists.
    /// </summary>
    private void OnDestroy()
    {
        if(Singleton<ConsumableManager>.Instance != null)
        {
            Singleton<ConsumableManager>.Instance.campaignEndAction -= setRewardsAndTimesWithBonuses;
        }
    }

    public virtual void OnClick()
    {
        
    }

    /// <summary>
    /// Shows the selection highlight and resets shared panel sections to their defaults before
    /// binding this row. Each call adds one more campaign-end subscription, so the subclass returns
    /// early when the panel is already showing.
    /// </summary>
    public virtual void OnSelect()
    {
        _isShowingDescription = true;

        _selectedGroup.SetActive(true);
        _missionDescriptionLogic.grindTimer.SetActive(false);
        _missionDescriptionLogic.rewardBox.SetActive(true);
        // Hidden for every entry; a donation mission's own OnSelect shows it again.
        _missionDescriptionLogic.donationContainer.gameObject.SetActive(false);

        _missionDescriptionLogic.gameObject.SetActive(true);
        _missionDescriptionLogic.setDescriptionButton(this);

        Singleton<ConsumableManager>.Instance.campaignEndAction += setRewardsAndTimesWithBonuses;       
    }

    /// <summary>
    /// Applies the row palette to the panel: background and reward text take the background color,
    /// both reward backgrounds take the border color, and the title icon takes the call-to-action
    /// sprite.
    /// </summary>
    public virtual void setStaticDescriptionState(bool isMissionLocked)
    {
        _missionDescriptionLogic.background.color = _bgColor;
        _missionDescriptionLogic.rewardBackground.color = _borderColor;
        _missionDescriptionLogic.rewardTitleBackground.color = _borderColor;
        _missionDescriptionLogic.rewardText.color = _bgColor;
        _missionDescriptionLogic.titleIcon.sprite = _ctaIcon;
    }

    /// <summary>
    /// Only ever disables the panel button and sets the locked label; setting it back to
    /// interactable is done by the subclass's setStaticDescriptionState.
    /// </summary>
    public virtual void checkForButtonLockState(bool isMissionLocked)
    {
        if(isMissionLocked)
        {
            _missionDescriptionLogic.button.interactable = false;
            _missionDescriptionLogic.buttonText.text = I2.Loc.ScriptLocalization.Get(c_lockedMissionTypeKey);
        }
    }

    public virtual void onDescriptionClick()
    {

    }

    /// <summary>
    /// Reverses OnSelect: clears the showing flag and the highlight, and drops the campaign-end
    /// subscription.
    /// </summary>
    public virtual void descriptionRemoved()
    {
        _isShowingDescription = false;

        if (_selectedGroup != null)
        {
            _selectedGroup.SetActive(false);
        }

        Singleton<ConsumableManager>.Instance.campaignEndAction -= setRewardsAndTimesWithBonuses;
    }

    /// <summary>
    /// Hides the time boost display and every reward boost display. updateMissionRewards sets only
    /// slot 0 again, and only for soft currency, so other slots stay hidden.
    /// </summary>
    public virtual void hideAllStaffBoosts()
    {
        _missionDescriptionLogic._staffBoostTimeHandler.hide();
        for (int i = 0, count = _missionDescriptionLogic._staffBoostRewardHandler.Length; i < count; i++)
        {
            _missionDescriptionLogic._staffBoostRewardHandler[i].hide();
        }
    }

    public virtual void checkForLockedState()
    {
        
    }

    /// <summary>
    /// For example, updateLockedState(true, 12) sets the type label to the locked text, shows the
    /// locked container with the level-12 message, hides the slider and, if the panel is open, does
    /// the same on the panel.
    /// </summary>
    public virtual void updateLockedState(bool isLocked, int playerLevelRequired)
    {
        _isLockedByLevel = isLocked;
        if (isLocked)
        {
            _missiontype.text = I2.Loc.ScriptLocalization.Get(c_lockedMissionTypeKey);

            setLockedInformation(true, playerLevelRequired);

            if (_isShowingDescription)
            {
                _missionDescriptionLogic.setLockedInformation(true, playerLevelRequired);
            }
        }
        else
        {
            setLockedInformation(false);

            if (_isShowingDescription)
            {
                _missionDescriptionLogic.setLockedInformation(false);
            }
        }
    }

    /// <summary>
    /// The locked container and the slider are always shown one at a time; the default level of 0
    /// is used only on the unlocked path, where the text is not written.
    /// </summary>
    protected virtual void setLockedInformation(bool isBlocked, int levelRequiredToUnlock = 0)
    {
        _lockedDescriptionContainer.SetActive(isBlocked);
        _slider.gameObject.SetActive(!isBlocked);

        if (isBlocked)
        {
            _lockedDescriptionTxt.text = string.Format(I2.Loc.ScriptLocalization.Get(c_lockedRequirementDescKey), levelRequiredToUnlock);
        }
    }

    /// <summary>
    /// A subclass returns true to keep its row at the end of the list.
    /// </summary>
    public virtual bool mustForceToLastPosInList()
    {
        return false;
    }

    /// <summary>
    /// Walks every reward slot of the panel: slot i shows reward i while i is within
    /// missionRewardsType, and later slots are hidden. missionRewardsAmount must be at least as
    /// long as missionRewardsType.
    /// </summary>
    protected void updateMissionRewards(string[] missionRewardsType, string[] missionRewardsAmount, ProfileMissionDataBase missionData)
    {
        for (int i = 0; i < _missionDescriptionLogic.missionRewards.Length; i++)
        {
            if (i < missionRewardsType.Length)
            {
                _missionDescriptionLogic.missionRewards[i].gameObject.SetActive(true);

                MissionRewardType rewardType = Constants.ParseEnum<MissionRewardType>(missionRewardsType[i]);
                string rewardBase = missionRewardsAmount[i];
                int reward = MissionManager.ParseRewardAmount(rewardType, rewardBase);

                bool isBoosted = false;
                bool isBoostedSmall = false;

                if (rewardType == MissionRewardType.SoftCurrency)
                {
                    // Soft currency gains the rounded staff bonus: a base of 200 with a factor of
                    // 0.25 shows 200 + 50 = 250.
                    reward += Constants.RoundToClosestInt(reward * missionData.totalStaffSkillBonusFactor);
                    // Boost display slot 0 shows the soft-currency staff factor.
                    _missionDescriptionLogic._staffBoostRewardHandler[0].set(missionData.totalStaffSkillBonusFactor);
                }
                else if(rewardType == MissionRewardType.Reputation && Singleton<ConsumableManager>.Instance.IsCampaignEffectActive())
                {
                    // Reputation is marked boosted only while a campaign effect is active;
                    // consumable rewards get the small boost marker.
                    isBoosted = true;
                }
                else if (rewardType == MissionRewardType.ConsumableCampaign || rewardType == MissionRewardType.ConsumableInsurance)
                {
                    isBoostedSmall = true;
                }

                Sprite icon = _uiController.getImageForRewardType(rewardType, rewardBase);
                _missionDescriptionLogic.missionRewards[i].showReward(icon, reward, isBoostedSmall, isBoosted);
            }
            else
            {
                _missionDescriptionLogic.missionRewards[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Empty hook; a subclass overrides it to recompute rewards, and it is also the campaign-end
    /// handler added in OnSelect.
    /// </summary>
    public virtual void setRewardsAndTimesWithBonuses()
    {

    }

    public virtual void debugFinishMission()
    {
        GameLog.Log("Debug Finish mission ");
    }
}
