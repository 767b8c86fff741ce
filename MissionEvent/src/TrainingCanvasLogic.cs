/*
 * Drives the staff training panel: it shows a staff member's three training stats (Skill, Empathy,
 * Dedication) with level, boost, required cards and price, and it holds the energy consumable,
 * energy refill and break-room controls. Init must run before any handler, because it stores the
 * controller and model and caches the staff data. It then fills the local card pools, reads the
 * assignment state and computes every button's state. Training and energy actions spend through
 * SlotManager or ConsumableManager, update the staff card, notify the controller and play a timed
 * particle effect in a coroutine. While a training coroutine runs, a flag lets
 * checkForForceTrainingStateRefresh re-evaluate the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using SelriNex.Unity.Base.SDK;

/// <summary>
/// Every per-stat list below is indexed by (int)TrainingItemTypes. Its inspector order must
/// therefore match the enum values of Skill, Empathy and Dedication, or labels and buttons of one
/// stat will show another stat's data.
/// </summary>
public class TrainingCanvasLogic : MonoBehaviour 
{
    #region Inspector

    [Header("Staff Configuration")]
    [SerializeField]
    private StaffInfoCard _staffCard;
    [SerializeField]
    private Text _taskAssignedTo;
    [SerializeField]
    private Sprite[] _currencySprite;
    [SerializeField]
    private List<Text> _trainingStatLevelLabel;
    [SerializeField]
    private List<Text> _trainingStatLevelValueLabel;

    [Header("Training Configuration")]
    [SerializeField]
    private Color _trainingStatNotEnoughReqColor = Color.red;
    [SerializeField]
    private Color _trainingStatEnoughReqColor = Color.white;
    [SerializeField]
    private List<Text> _trainingRequiredPointsList = new List<Text>();
    [SerializeField]
    private List<Text> _trainingRequiredCurrencyList = new List<Text>();
    [SerializeField]
    private List<Image> _trainingRequiredCurrencyImageList = new List<Image>();
    [SerializeField]
    private List<Button> _trainingButtonList = new List<Button>();
    [SerializeField]
    private List<Button> _getMoreCardsButtonList = new List<Button>();
    [SerializeField]
    private List<Button> _getMoreCashButtonList = new List<Button>();
    [SerializeField]
    private List<Image> _getMoreCashButtonIconList = new List<Image>();
    [SerializeField]
    private List<GameObject> _trainingMaxButtonList = new List<GameObject>();
    /// <summary>
    /// One particle object per stat, indexed by the enum value and switched on only for the span of
    /// TrainingCardApplication.
    /// </summary>
    [SerializeField]
    private List<GameObject> _trainingEventParticles = new List<GameObject>();
    [Tooltip("Value X is for delay before the particles, value Y is for a delay after the particles start. In seconds.")]
    [SerializeField]
    private Vector2 _trainingEventParticlesWaitTimes = Vector2.zero;
    [SerializeField]
    private List<GameObject> _trainingEmptyLabel = new List<GameObject>();
    [SerializeField]
    private List<Text> _trainingCurrentBoostList = new List<Text>();
    [SerializeField]
    private List<Text> _trainingNextBoostList = new List<Text>();
    /// <summary>
    /// The three lists below are deactivated by disableElementsOnMaxLevel once the matching stat
    /// reaches its max level. Nothing in this class reactivates them.
    /// </summary>
    [SerializeField]
    private List<GameObject> _objsToDeactivateOnSkillMax = new List<GameObject>();
    [SerializeField]
    private List<GameObject> _objsToDeactivateOnEmpathyMax = new List<GameObject>();
    [SerializeField]
    private List<GameObject> _objsToDeactivateOnDedicationMax = new List<GameObject>();

    [Header("Energy Configuration")]
    [Tooltip("Value X is for delay before the particles, value Y is for a delay after the particles start. In seconds.")]
    [SerializeField]
    private Vector2 _energyConsumeEventParticlesWaitTimes = Vector2.zero;
    /// <summary>
    /// Each energy tier has an owned button and a buy button. updateEnergyOwnedInfo shows exactly
    /// one of them, depending on whether the owned count is above zero.
    /// </summary>
    [SerializeField]
    private Button _energyNormalOwnedButton;
    [SerializeField]
    private Button _energyNormalBuyButton;
    [SerializeField]
    private Text _energyNormalOwnedText;
    [SerializeField]
    private Text _energyNormalAmountRecoveredText;
    [SerializeField]
    private Button _energySilverOwnedButton;
    [SerializeField]
    private Button _energySilverBuyButton;
    [SerializeField]
    private Text _energySilverOwnedText;
    [SerializeField]
    private Text _energySilverAmountRecoveredText;
    [SerializeField]
    private Button _energyGoldOwnedButton;
    [SerializeField]
    private Text _energyGoldOwnedText;
    [SerializeField]
    private Text _energyGoldAmountRecoveredText;
    [SerializeField]
    private Button _energyGoldBuyButton;
    /// <summary>
    /// Shared by all three consumables and by the refill purchase, and toggled by
    /// playOnEnergyRecoveredVFX.
    /// </summary>
    [SerializeField]
    private GameObject _energyConsumableEventParticles;

    #endregion

    #region Class variables

    private StaffMoreInfoSceneController _controller;
    /// <summary>
    /// Only staffId is read from the model; it is the key for all profile and manager lookups.
    /// </summary>
    private StaffMoreInfoSceneModel _model;
    /// <summary>
    /// Profile record of the staff member, looked up once in Init. Energy use, the passive-mission
    /// check and controller notifications go through this reference.
    /// </summary>
    private ProfileStaffData _profileStaffData;
    private StaffDataEntriesData _staffDataEntry;

    private const string c_notAsignedToTaskKey = "StaffInfo/Staff_Info_No_Task_Assigned_Desc";
    private const string c_levelLabel = "General/LVL_Label";
    /// <summary>
    /// Put in front of the required point count, so a stat needing 10 cards reads "x10".
    /// </summary>
    private const string c_currentOwnedPointsPrefix = "x";

    /// <summary>
    /// Local copies of the player's training card counts, one per stat. They are loaded in
    /// resetTrainingCardsData and reduced here after each training, so button states can be
    /// computed without re-reading the inventory.
    /// </summary>
    private int _skillPointsPool;
    private int _empathyPointsPool;
    private int _dedicationPointsPool;
    /// <summary>
    /// Cards needed for the next level of each stat, filled by UpdateTrainingCost. They are not
    /// updated once a stat is at max level, because that method returns early.
    /// </summary>
    private int _skillPointsRequiredForNextLevel;
    private int _empathyPointsRequiredForNextLevel;
    private int _dedicationPointsRequiredForNextLevel;

    /// <summary>
    /// True only while a TrainingCardApplication coroutine is between its start and the end of its
    /// particle effect. checkForForceTrainingStateRefresh does nothing while it is false.
    /// </summary>
    private bool _forceStateRefreshDuringTraining = false;

    #region Training Variables

    /// <summary>
    /// Bundle price and currency of the next level-up for each stat, written by UpdateTrainingCost
    /// through getBundlePrice out parameters. They are read back by GetTrainingCostForType and
    /// GetTrainingCurrencyForType.
    /// </summary>
    private int _trainingSkillPrice;
    private int _trainingEmpathyPrice;
    private int _trainingDedicationPrice;
    private CurrencyTypes _trainingSkillCurrency;
    private CurrencyTypes _trainingEmpathyCurrency;
    private CurrencyTypes _trainingDedicationCurrency;

    #endregion
    #region Energy Variables

    /// <summary>
    /// SlotManager bundle id used both to price and to buy the energy refill.
    /// </summary>
    private const string c_slotRefillStamina = "RefillStamina";

    /// <summary>
    /// Written by updateStaffTaskAssignmentState. The passive-mission flag makes training
    /// unavailable in CheckAvailableUpgradeForType even when points and currency suffice.
    /// </summary>
    private bool _isStaffNotAssignedToTask;
    private bool _isAssignedToPassiveMission;

    #endregion

    #region Popup Constants

    private const string c_buyTextLocKey = "General/Buy_Label";
    private const string c_popUpRoomConfirmKey = "General/Message_Confirm";
    private const string c_popUpUnavailableRoomTitleKey = "General/Message_Warning";
    private const string c_popUpUnavailableRoomSubTitleKey = "StaffInfo/Staff_Info_PopUp_Break_Room_Subtitle";
    private const string c_popUpUnavailableRoomNoneDesc = "StaffInfo/Staff_Info_PopUp_Break_Room_None_Desc";
    private const string c_popUpUnavailableRoomFullDesc = "StaffInfo/Staff_Info_PopUp_Break_Room_Full_Desc";

    #endregion

    /// <summary>
    /// Cached by updateEnergyButtonsState. It is only reported to analytics after a refill, so it
    /// reflects the price at the last refresh, not at purchase time.
    /// </summary>
    private int _refillEnergyPrice;
    private CurrencyTypes _refillEnergyCurrency;

    #endregion

    /// <summary>
    /// Returns the live list rather than a copy, so callers change the same buttons this class
    /// enables and disables.
    /// </summary>
    public List<Button> TrainingButtonList
    {
        get { return _trainingButtonList; }
    }

    #region Init Methods

    /// <summary>
    /// The coroutine holds no waits and ends with yield break, so all its work runs in the first
    /// step when started. The order matters: the card pools and the passive-mission flag must be
    /// set before checkAvailableUpgrades compares against them.
    /// </summary>
    public IEnumerator Init(StaffMoreInfoSceneController controller, StaffMoreInfoSceneModel model)
    {
        this._controller = controller;
        this._model = model;

        //Get up to date data of the staff
        _staffDataEntry = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffDataById(_model.staffId);
        _profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(_model.staffId);
        // The card must receive its staff data before the points-to-max and energy queries below
        // can read it.
        _staffCard.SetStaffInfo(_model.staffId, _staffDataEntry, true);

        _staffCard.initPointsToReachMaxLevel();

        resetTrainingCardsData();
        updateStaffTaskAssignmentState();
        updateStaffAssignmentInfo();
        updateEnergyButtonsState();
        checkAvailableUpgrades();

        // All particle effects start hidden, so an effect left on from an earlier opening of the
        // panel does not stay visible.
        _energyConsumableEventParticles.SetActive(false);
        for (int i = 0; i < _trainingEventParticles.Count; i++) 
        {
            _trainingEventParticles[i].gameObject.SetActive(false);
        }

        _forceStateRefreshDuringTraining = false;

        // Called last so that the first-time-user button overrides win over the states just
        // computed.
        _controller.OverrideButtonsConfigurationForFTUE();

        yield break;
    }

    #endregion

    #region Refresh From Outside

    /// <summary>
    /// Only inventory changes tagged as item use refresh the owned energy counts; any other reason
    /// is ignored, and updatedData is not read. The reason must not be null, since Equals is called
    /// on it.
    /// </summary>
    public void updateOwnedAmounts(string reason, PlayerDataUpdatedData updatedData)
    {
        if (!reason.Equals(Constants.SLOT_ITEMUSE))
        {
            return;
        }

        updateAllEnergyOwned();
    }

    #endregion

    #region Private Methods

    #region General

    private void updateStaffTaskAssignmentState()
    {
        // The staff counts as not assigned to a task when it is on no passive mission and is
        // either in no department or in one that is not a break room. For example, a staff member
        // resting in a break room is treated as assigned, while one in another department is not.
        _isAssignedToPassiveMission = MissionManager.isStaffAssigned(_profileStaffData.StaffID);
        ProfileDepartmentData departmentStaffIsAssignedTo = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(_profileStaffData.StaffID);

        _isStaffNotAssignedToTask = !_isAssignedToPassiveMission && (departmentStaffIsAssignedTo == null || departmentStaffIsAssignedTo.Type != DepartmentType.BREAK_ROOM);
    }

    /// <summary>
    /// Picks one title in a fixed priority: passive mission, mission, secondary mission, running
    /// research, department name, and finally the localized "no task" text. All five lookups run up
    /// front, but only the first non-null result is shown.
    /// </summary>
    private void updateStaffAssignmentInfo()
    {
        int staffID = _model.staffId;
        string relatedMissionTitle = string.Empty;
        PassiveMissionEntriesData passiveMissionEntries = Singleton<PassiveMissionManager>.Instance.getPassiveMissionDataOfStaff(staffID);
        MissionDataEntriesData missionEntriesData = Singleton<MissionManager>.Instance.getMissionDataOfStaff(staffID);
        int slotIndex = 0;
        // slotIndex is an out value from the lookup and selects which entry of the secondary
        // mission's title array is displayed.
        SecondaryMissionDataEntriesData secondaryMissionData = Singleton<SecondaryMissionManager>.Instance.getSecondaryMissionDataOfStaff(staffID, out slotIndex);
        ResearchNodesDataEntriesData researchNodeNodeEntry = Singleton<ResearchNodeManager>.Instance.GetRunningResearchDataOfStaff(staffID);

        if (passiveMissionEntries != null)
        {
            relatedMissionTitle = ScriptLocalization.Get(passiveMissionEntries.Title);
        }
        else if (missionEntriesData != null)
        {
            relatedMissionTitle = ScriptLocalization.Get(missionEntriesData.Missiontitle);
        }
        else if (secondaryMissionData != null)
        {
            //Why don't we just return the one title? Because this one might actually not be used. Just in case.
            //Also, we'll return a valid title based on what slot its on.
            relatedMissionTitle = ScriptLocalization.Get(secondaryMissionData.Missiontitle[slotIndex]);
        }
        else if (researchNodeNodeEntry != null)
        {
            relatedMissionTitle = ScriptLocalization.Get(researchNodeNodeEntry.Title);
        }
        else if (Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staffID))
        {
            ProfileDepartmentData departmentAssignedStaff = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffID);
            // Department names come from Constants by department type rather than through
            // ScriptLocalization.Get.
            relatedMissionTitle = Constants.GetDepartmentLocalizedNameByCategory(departmentAssignedStaff.Type);
        }
        else
        {
            relatedMissionTitle = ScriptLocalization.Get(c_notAsignedToTaskKey);
        }

        _taskAssignedTo.text = relatedMissionTitle;
    }

    #endregion

    #region Consumables

    /// <summary>
    /// Shows "+N" recovery amounts for each tier when its label is assigned, then refreshes
    /// interactability and owned counts. It also caches the refill price and currency that
    /// onRefillPurchaseSuccess later reports.
    /// </summary>
    public void updateEnergyButtonsState()
    {
        string sign = "+";

        if (_energyNormalAmountRecoveredText != null)
        {
            _energyNormalAmountRecoveredText.text = sign + Singleton<ConsumableManager>.Instance.GetEnergyItemAmountRecovered(ConsumableType.EnergyNormal);
        }
        if (_energySilverAmountRecoveredText != null)
        {
            _energySilverAmountRecoveredText.text = sign + Singleton<ConsumableManager>.Instance.GetEnergyItemAmountRecovered(ConsumableType.EnergySilver);
        }

        if (_energyGoldAmountRecoveredText != null)
        {
            _energyGoldAmountRecoveredText.text = sign + Singleton<ConsumableManager>.Instance.GetEnergyItemAmountRecovered(ConsumableType.EnergyGold);
        }

        checkConsumableButtonsState();
        updateAllEnergyOwned();

        Singleton<SlotManager>.Instance.getBundlePrice(c_slotRefillStamina, out _refillEnergyPrice, out _refillEnergyCurrency);
    }

    public void updateAllEnergyOwned()
    {
        updateEnergyOwnedInfo(ConsumableType.EnergyNormal);
        updateEnergyOwnedInfo(ConsumableType.EnergySilver);
        updateEnergyOwnedInfo(ConsumableType.EnergyGold);
    }

    /// <summary>
    /// Reads the current count from ConsumableManager. With a count above zero the owned button is
    /// shown; with zero or less the buy button replaces it. Types other than the three energy tiers
    /// do nothing.
    /// </summary>
    private void updateEnergyOwnedInfo(ConsumableType consumable)
    {
        switch (consumable) 
        {
            case ConsumableType.EnergyNormal:
                int normalAmount = Singleton<ConsumableManager>.Instance.GetEnergyItemAmount(ConsumableType.EnergyNormal);
                _energyNormalOwnedText.text = normalAmount.ToString();

                if (normalAmount > 0) {
                    _energyNormalOwnedButton.gameObject.SetActive(true);
                    _energyNormalBuyButton.gameObject.SetActive(false);
                } else {
                    _energyNormalOwnedButton.gameObject.SetActive(false);
                    _energyNormalBuyButton.gameObject.SetActive(true);
                }
            break;

            case ConsumableType.EnergySilver:
                int silverAmount = Singleton<ConsumableManager>.Instance.GetEnergyItemAmount(ConsumableType.EnergySilver);
                _energySilverOwnedText.text = silverAmount.ToString();

                if (silverAmount > 0) {
                    _energySilverOwnedButton.gameObject.SetActive(true);
                    _energySilverBuyButton.gameObject.SetActive(false);
                } else {
                    _energySilverOwnedButton.gameObject.SetActive(false);
                    _energySilverBuyButton.gameObject.SetActive(true);
                }
            break;

            case ConsumableType.EnergyGold:
                int goldAmount = Singleton<ConsumableManager>.Instance.GetEnergyItemAmount(ConsumableType.EnergyGold);
                _energyGoldOwnedText.text = goldAmount.ToString();

                if (goldAmount > 0) {
                    _energyGoldOwnedButton.gameObject.SetActive(true);
                    _energyGoldBuyButton.gameObject.SetActive(false);
                } else {
                    _energyGoldOwnedButton.gameObject.SetActive(false);
                    _energyGoldBuyButton.gameObject.SetActive(true);
                }
            break;
        }
    }

    /// <summary>
    /// Energy use buttons are disabled at full energy; buy buttons are not touched here.
    /// </summary>
    private void checkConsumableButtonsState()
    {
        bool isBelowFullEnergy = !_staffCard.ProfileData.isAtFullEnergy();

        _energyNormalOwnedButton.interactable = isBelowFullEnergy;
        _energySilverOwnedButton.interactable = isBelowFullEnergy;
        _energyGoldOwnedButton.interactable = isBelowFullEnergy;
    }

    /// <summary>
    /// Check the energy info. It will refresh the information and activate/deactivate
    /// elements accordingly with the state. Currently public to be accessed from a button until
    /// the consumable themes is done.
    /// </summary>
    public void checkForEnergyInfoUpdate()
    {
        _staffCard.SetEnergyInfo();
        checkConsumableButtonsState();
    }
    
    public void onButtonConsumeEnergyNormal() 
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
        onUseEnergyConsumable(ConsumableType.EnergyNormal);
    }

    public void onButtonConsumeEnergySilver()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
        onUseEnergyConsumable(ConsumableType.EnergySilver);
    }

    public void onButtonConsumeEnergyGold()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
        onUseEnergyConsumable(ConsumableType.EnergyGold);
    }

    public void onButtonSendToRoom()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        onSendToRoom();
        Singleton<AnalyticsManager>.Instance.UiElement("TRAI_006");
    }

    public void onButtonRefillEnergy()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        onRefillEnergy();
    }

    /// <summary>
    /// The zero-stock check comes first, so a player with none of this item is routed to the
    /// controller's not-enough flow even if the staff is already at full energy. At full energy
    /// with stock, it returns without spending the item.
    /// </summary>
    private void onUseEnergyConsumable(ConsumableType consumableType) 
    {
        if (Singleton<ConsumableManager>.Instance.GetEnergyItemAmount(consumableType) == 0) 
        {
            onNotEnoughEnergyConsumable(consumableType);
            return;
        }

        if (_profileStaffData.isAtFullEnergy()) 
        {
            return;
        }

        // The item is spent before the energy is added; the added amount is that tier's recovery
        // value from ConsumableManager.
        Singleton<ConsumableManager>.Instance.SetConsumableUse(consumableType);

        int addedEnergy = Singleton<ConsumableManager>.Instance.GetEnergyItemAmountRecovered(consumableType);
        _profileStaffData.updateEnergy(addedEnergy);
        _staffCard.SetEnergyInfo();

        // Only the used tier's count is refreshed, since the other tiers are unchanged.
        updateEnergyOwnedInfo(consumableType);
        onEnergyRecovered();

        Singleton<SocialManager>.Instance.OnAchievement(SocialManager.c_achRechargeID);
    }

    private void onNotEnoughEnergyConsumable(ConsumableType consumableType)
    {
        _controller.onNotEnoughEnergyConsumable(consumableType);
    }

    /// <summary>
    /// Buying is gated by SlotManager.canBuyBundle. On success the staff energy is regenerated and
    /// the profile is saved at once; otherwise the controller handles the not-enough-currency case.
    /// </summary>
    private void onRefillEnergy()
    {
        if (Singleton<SlotManager>.Instance.canBuyBundle(c_slotRefillStamina))
        {
            Singleton<SlotManager>.Instance.buyBundle(c_slotRefillStamina, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STAFFSCREEN);
            onRefillPurchaseSuccess();
            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        else
        {
            _controller.onNotEnoughCurrencyToRefillEnergy();
        }
    }

    private void onRefillPurchaseSuccess()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonOnPurchase);

        // Regenerates energy for the staff on the card and then redraws the card's energy and the
        // consumable buttons.
        Singleton<ProfileManager>.Instance.LocalProfileData.regenerateStaffEnergyAll(_staffCard.ProfileData);
        checkForEnergyInfoUpdate();

        onEnergyRecovered();

        Singleton<AnalyticsManager>.Instance.UsedEnergyRefill(AnalyticsManager.RushCurrency.heart, _refillEnergyPrice);
    }

    /// <summary>
    /// Shared by consumable use and refill: it updates button states, lets the controller
    /// re-evaluate the department and staff state, and then starts the particle effect.
    /// </summary>
    private void onEnergyRecovered()
    {
        checkConsumableButtonsState();
        _controller.checkDepartmentStateAfterTrainingStatChange(_profileStaffData.StaffID);
        _controller.checkStaffStateAfterEnergyRecovery(_profileStaffData);

        StartCoroutine(playOnEnergyRecoveredVFX());
    }

    /// <summary>
    /// The x wait delays the effect and the y wait is how long it stays on; with x = 0.2 and y =
    /// 1.5 the particles show at 0.2 s and hide at 1.7 s.
    /// </summary>
    private IEnumerator playOnEnergyRecoveredVFX()
    {
        yield return new WaitForSeconds(_energyConsumeEventParticlesWaitTimes.x);

        _energyConsumableEventParticles.SetActive(true);

        yield return new WaitForSeconds(_energyConsumeEventParticlesWaitTimes.y);

        _energyConsumableEventParticles.SetActive(false);
    }

    /// <summary>
    /// Chooses the first owned break room that canAddStaffToDepartment accepts. With no break rooms
    /// at all, the "none" popup is shown; with break rooms that all refuse, the "full" popup is
    /// shown.
    /// </summary>
    private void onSendToRoom()
    {
        List<ProfileDepartmentData> breakRooms = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned.FindAll(x => x.Type == DepartmentType.BREAK_ROOM);

        int numBreakRooms = breakRooms.Count;

        if (numBreakRooms == 0)
        {
            showUnavailableRoomPopUp(true);
            return;
        }

        ProfileDepartmentData deptToAssign = null;

        for (int i = 0; i < breakRooms.Count; i++)
        {
            if (Singleton<ProfileManager>.Instance.LocalProfileData.canAddStaffToDepartment(breakRooms[i]))
            {
                deptToAssign = breakRooms[i];
                break;
            }
        }

        if (deptToAssign == null)
        {
            showUnavailableRoomPopUp(false);
            return;
        }

        bool success = assignStaffToBreakRoom(deptToAssign);

        // After a successful move, the task title, the assignment flags and the energy buttons are
        // refreshed. A break room counts as assigned in updateStaffTaskAssignmentState.
        if (success)
        {
            updateStaffAssignmentInfo();
            updateStaffTaskAssignmentState();
            updateEnergyButtonsState();
        }
        else
        {
            GameLog.LogError("[TrainingCanvasLogic] There was an error when trying to reassign a staff to break room.");
        }
    }

    /// <summary>
    /// The staff is first removed from any department it is in, then added to the chosen break
    /// room. The return value is only the result of the add.
    /// </summary>
    private bool assignStaffToBreakRoom(ProfileDepartmentData deptToAssign)
    {
      
        int staffID = _staffCard.ProfileData.StaffID;

        ProfileDepartmentData departmentItWasAssigned = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staffID);

        if (departmentItWasAssigned != null)
        {
            _controller.removeStaffFromDepartment(departmentItWasAssigned.WingId, departmentItWasAssigned.RoomNumber, staffID);
        }

       return _controller.addStaffToDepartment(deptToAssign.WingId, deptToAssign.RoomNumber, staffID);
    }

    /// <summary>
    /// Builds a one-button popup whose accept button just closes it; the flag selects the "no break
    /// room" or "break room full" description.
    /// </summary>
    private void showUnavailableRoomPopUp(bool noRoomInHospital)
    {
        SmallPopUpModel popUpModel = new SmallPopUpModel();
        popUpModel.popUpIndex = PopUpSceneIndex.BaseSmallPopUp;
        popUpModel.onAcceptAction = Singleton<PopUpManager>.Instance.CloseCurrentPopUp;
        popUpModel.buttonAcceptTextKey = c_popUpRoomConfirmKey;
        popUpModel.titleTextKey = c_popUpUnavailableRoomTitleKey;
        popUpModel.secondaryTitleKey = c_popUpUnavailableRoomSubTitleKey;

        if (noRoomInHospital)
        {
            popUpModel.descriptionTextKey = c_popUpUnavailableRoomNoneDesc;
        }
        else
        {
            popUpModel.descriptionTextKey = c_popUpUnavailableRoomFullDesc;
        }

        Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
    }

    #endregion

    #region Training

    /// <summary>
    /// Fills the level label, the required-card label and the current/next boost labels for one
    /// stat. At max level the required-card label is left as it is and the stat's max-level objects
    /// are hidden instead.
    /// </summary>
    private void updateLevelInfoForTrainingStat(TrainingItemTypes trainingStat)
    {
        int trainingArrayEntry = (int)trainingStat;
        int level = _staffCard.getCurrentLevelForTrainingStat(trainingStat);

        _trainingStatLevelLabel[trainingArrayEntry].text = ScriptLocalization.Get(c_levelLabel);
        _trainingStatLevelValueLabel[trainingArrayEntry].text = level.ToString();

        if (!_staffCard.hasTrainingStatAtMaxLevel(trainingStat))
        {
            _trainingRequiredPointsList[trainingArrayEntry].text = c_currentOwnedPointsPrefix + _staffCard.getPointsForNextLevelForTrainingStats(trainingStat);
        }
        else
        {
            disableElementsOnMaxLevel(trainingStat);
        }

        string boostAcronym = string.Empty;
        float currentBoost = _staffCard.getCurrentLevelBoostForTrainingStat(trainingStat);
        float nextBoost = _staffCard.getNextLevelBoostForTrainingStat(trainingStat);

        // Skill and Empathy boosts are fractions shown as percentages, so a boost of 0.15 becomes
        // "15%". Dedication is shown as an absolute energy value: a base of 100 plus a boost of 20
        // gives "120" with no suffix.
        if (trainingStat != TrainingItemTypes.Dedication)
        {
            boostAcronym = "%";
            currentBoost *= 100;
            nextBoost *= 100;
        }
        else
        {
            currentBoost = _profileStaffData.EnergyBaseFloat + currentBoost;
            nextBoost = _profileStaffData.EnergyBaseFloat + nextBoost;
        }

        _trainingCurrentBoostList[trainingArrayEntry].text = currentBoost + boostAcronym;
        _trainingNextBoostList[trainingArrayEntry].text = nextBoost + boostAcronym;
    }

    /// <summary>
    /// Callers pass only Skill, Dedication or Empathy. Any other value leaves the list null before
    /// the Count read.
    /// </summary>
    private void disableElementsOnMaxLevel(TrainingItemTypes trainingStat)
    {
        List<GameObject> objectsToDeactivateForGivenStat = null;

        switch (trainingStat)
        {
            case TrainingItemTypes.Skill:
                objectsToDeactivateForGivenStat = _objsToDeactivateOnSkillMax;
                break;

            case TrainingItemTypes.Dedication:
                objectsToDeactivateForGivenStat = _objsToDeactivateOnDedicationMax;
                break;

            case TrainingItemTypes.Empathy:
                objectsToDeactivateForGivenStat = _objsToDeactivateOnEmpathyMax;
                break;
        }

        int numObjs = objectsToDeactivateForGivenStat.Count;

        for (int i = 0; i < numObjs; i++)
        {
            objectsToDeactivateForGivenStat[i].SetActive(false);
        }
    }

    #region Training Cards

    /// <summary>
    /// Sets each pool to the inventory count stored under the enum name ("Skill", "Empathy",
    /// "Dedication") and then toggles each stat's empty label. The loop casts 0..n-1 to the enum,
    /// so it assumes the enum values are contiguous from zero.
    /// </summary>
    public void resetTrainingCardsData()
    {
        _skillPointsPool = 0;
        _empathyPointsPool = 0;
        _dedicationPointsPool = 0;

        for (int i = 0; i < Enum.GetValues(typeof(TrainingItemTypes)).Length; ++i)
        {
            TrainingItemTypes item = (TrainingItemTypes)i;
            if (item == TrainingItemTypes.Max)
            {
                continue;
            }

            int trainingPointsAmount = Singleton<SlotManager>.Instance.getItemAmount(item.ToString());

            switch (item) {
                case TrainingItemTypes.Skill:
                    _skillPointsPool = trainingPointsAmount;
                    break;
                case TrainingItemTypes.Empathy:
                    _empathyPointsPool = trainingPointsAmount;
                    break;
                case TrainingItemTypes.Dedication:
                    _dedicationPointsPool = trainingPointsAmount;
                    break;
            }
        }

        initializeTrainingPointsInfo(_skillPointsPool, TrainingItemTypes.Skill);
        initializeTrainingPointsInfo(_dedicationPointsPool, TrainingItemTypes.Dedication);
        initializeTrainingPointsInfo(_empathyPointsPool, TrainingItemTypes.Empathy);
    }

    /// <summary>
    /// The empty label shows when the pool is zero or negative and hides when at least one card is
    /// owned.
    /// </summary>
    private void initializeTrainingPointsInfo(int trainingPointsPool, TrainingItemTypes type) {
        if (trainingPointsPool > 0) {
            _trainingEmptyLabel[(int)type].SetActive(false);
        } else {
            _trainingEmptyLabel[(int)type].SetActive(true);
        }
    }

    /// <summary>
    /// Check for all the upgrades available. This includes having enough cash to buy the training cards,
    /// enough training cards, and not meeting the max level.
    /// </summary>
    public void checkAvailableUpgrades()
    {
        // Max is a count marker, not a stat, so it is skipped; each real stat has its labels drawn
        // before its buttons are evaluated.
        foreach (TrainingItemTypes trainingStat in Enum.GetValues(typeof(TrainingItemTypes)))
        {
            if (trainingStat == TrainingItemTypes.Max)
            {
                continue;
            }

            updateLevelInfoForTrainingStat(trainingStat);
            CheckAvailableUpgradeForType(trainingStat);
        }

        _controller.OverrideButtonsConfigurationForFTUE();
    }
    
    /// <summary>
    /// UpdateTrainingCost runs first so that the price, currency and required points compared below
    /// are current for the stat's present level.
    /// </summary>
    private void CheckAvailableUpgradeForType(TrainingItemTypes type)
    {
        UpdateTrainingCost(type);
        int trainingArrayPos = (int)type;

        bool haveEnoughCurrency = Singleton<SlotManager>.Instance.getCurrencyAmount(GetTrainingCurrencyForType(type)) >= GetTrainingCostForType(type);
        bool enoughTrainingPoints = false;
        bool hasntMaxedTraining = !_staffCard.hasTrainingStatAtMaxLevel(type);

        switch (type) {
            case TrainingItemTypes.Skill:
                enoughTrainingPoints = _skillPointsPool >= _skillPointsRequiredForNextLevel;
                break;
            case TrainingItemTypes.Dedication:
                enoughTrainingPoints = _dedicationPointsPool >= _dedicationPointsRequiredForNextLevel;
                break;
            case TrainingItemTypes.Empathy:
                enoughTrainingPoints = _empathyPointsPool >= _empathyPointsRequiredForNextLevel;
                break;
        }

        // The max-level marker is shown exactly when the stat is maxed.
        if (hasntMaxedTraining)
        {
            _trainingMaxButtonList[trainingArrayPos].SetActive(false);
        }
        else
        {
            _trainingMaxButtonList[trainingArrayPos].SetActive(true);
        }

        if (enoughTrainingPoints) {
            _trainingRequiredPointsList[trainingArrayPos].color = _trainingStatEnoughReqColor;
        } else {
            _trainingRequiredPointsList[trainingArrayPos].color = _trainingStatNotEnoughReqColor;
        }

        if (haveEnoughCurrency) {
            _trainingRequiredCurrencyList[trainingArrayPos].color = _trainingStatEnoughReqColor;
        } else {
            _trainingRequiredCurrencyList[trainingArrayPos].color = _trainingStatNotEnoughReqColor;
        }

        // The get-more-cash button is hidden on every pass and shown again only in the
        // unaffordable, not-maxed branch below.
        _getMoreCashButtonList[trainingArrayPos].gameObject.SetActive(false);
        // Resulting states: with currency, enough cards, not maxed and not on a passive mission,
        // training is shown and clickable. With the same but on a passive mission, it is shown but
        // not clickable. With currency but too few cards, training is hidden and get-more-cards is
        // shown. When maxed, training is hidden. Without currency, training is hidden and
        // get-more-cash is shown unless maxed.
        bool isTrainingAvailable = enoughTrainingPoints && hasntMaxedTraining && !_isAssignedToPassiveMission;

        if (haveEnoughCurrency)
        {
            if (isTrainingAvailable)
            {
                _trainingButtonList[trainingArrayPos].interactable = true;
                _trainingButtonList[trainingArrayPos].gameObject.SetActive(true);
            }
            else
            {
                if (hasntMaxedTraining)
                {
                    _trainingButtonList[trainingArrayPos].interactable = false;
                    _trainingButtonList[trainingArrayPos].gameObject.SetActive(true);
                }
                else
                {
                    _trainingButtonList[trainingArrayPos].gameObject.SetActive(false);
                }

                // This runs after the branch above, so a lack of cards always hides the training
                // button, even though that branch may have just shown it.
                if (!enoughTrainingPoints)
                {
                    _trainingButtonList[trainingArrayPos].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            _trainingButtonList[trainingArrayPos].gameObject.SetActive(false);

            if (hasntMaxedTraining)
            {
                _getMoreCashButtonList[trainingArrayPos].gameObject.SetActive(true);
            }
        }
        
        // Get-more-cards is offered only when cards are the one missing requirement: the stat is
        // not maxed and the price is affordable.
        bool activeCardButton = hasntMaxedTraining && !enoughTrainingPoints && haveEnoughCurrency;
        _getMoreCardsButtonList[trainingArrayPos].interactable = activeCardButton;
        _getMoreCardsButtonList[trainingArrayPos].gameObject.SetActive(activeCardButton);
    }

    /// <summary>
    /// At max level nothing is priced and the labels keep their last values. Otherwise the required
    /// points come from the card, and the bundle id is built from stat, staff rank and current
    /// level, so the price is for the step to the next level.
    /// </summary>
    private void UpdateTrainingCost(TrainingItemTypes type)
    {
        if (_staffCard.hasTrainingStatAtMaxLevel(type)) 
        {
            return;
        }

        int trainingArrayPos = (int)type;
        int currentPoints = (int)_staffCard.getPointsForNextLevelForTrainingStats(type);

        switch (type) 
        {
            case TrainingItemTypes.Skill:
                _skillPointsRequiredForNextLevel = currentPoints;
                Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.trainingLevelupId(type, _staffDataEntry.STAFFRANK, _staffCard.getCurrentLevelForTrainingStat(type)), out _trainingSkillPrice, out _trainingSkillCurrency);
                break;

            case TrainingItemTypes.Empathy:
                _empathyPointsRequiredForNextLevel = currentPoints;
                Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.trainingLevelupId(type, _staffDataEntry.STAFFRANK, _staffCard.getCurrentLevelForTrainingStat(type)), out _trainingEmpathyPrice, out _trainingEmpathyCurrency);
                break;

            case TrainingItemTypes.Dedication:
                _dedicationPointsRequiredForNextLevel = currentPoints;
                Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.trainingLevelupId(type, _staffDataEntry.STAFFRANK, _staffCard.getCurrentLevelForTrainingStat(type)), out _trainingDedicationPrice, out _trainingDedicationCurrency);
                break;
        }

        _trainingRequiredCurrencyList[trainingArrayPos].text = Constants.GetCultureLocalizedAmount(GetTrainingCostForType(type));
        // The cash button's icon copies the price icon so both show the same currency.
        _trainingRequiredCurrencyImageList[trainingArrayPos].sprite = GetTrainingCurrencyForType(type) == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];
        _getMoreCashButtonIconList[trainingArrayPos].sprite = _trainingRequiredCurrencyImageList[trainingArrayPos].sprite;
    }

    /// <summary>
    /// Any value other than the three stats costs 0, which makes it always affordable in the
    /// comparisons that use this.
    /// </summary>
    private int GetTrainingCostForType(TrainingItemTypes type)
    {
        switch (type)
        {
            case TrainingItemTypes.Skill:
                return _trainingSkillPrice;

            case TrainingItemTypes.Empathy:
                return _trainingEmpathyPrice;

            case TrainingItemTypes.Dedication:
                return _trainingDedicationPrice;
        }

        return 0;
    }

    /// <summary>
    /// CurrencyTypes.Max is returned for any value other than the three stats.
    /// </summary>
    private CurrencyTypes GetTrainingCurrencyForType(TrainingItemTypes type)
    {
        switch (type)
        {
            case TrainingItemTypes.Skill:
                return _trainingSkillCurrency;

            case TrainingItemTypes.Empathy:
                return _trainingEmpathyCurrency;

            case TrainingItemTypes.Dedication:
                return _trainingDedicationCurrency;
        }

        return CurrencyTypes.Max;
    }

    public void onButtonGetMoreTrainingCards()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
        _controller.onGetMoreTrainingCards();
    }

    public void onButtonGetMoreCash()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
        _controller.onGetMoreCash();
    }

    #region OnCardUsed

    public void OnSkillCardUsed()
    {
        if (canApplyTrainingCards(TrainingItemTypes.Skill))
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
            StartCoroutine(TrainingCardApplication(TrainingItemTypes.Skill));
            Singleton<AnalyticsManager>.Instance.UiElement("TRAI_003");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
        }
    }

    public void OnEmpathyCardUsed()
    {
        if (canApplyTrainingCards(TrainingItemTypes.Empathy))
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
            StartCoroutine(TrainingCardApplication(TrainingItemTypes.Empathy));
            Singleton<AnalyticsManager>.Instance.UiElement("TRAI_004");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
        }
    }

    public void OnDedicationCardUsed()
    {
        if (canApplyTrainingCards(TrainingItemTypes.Dedication))
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_E);
            StartCoroutine(TrainingCardApplication(TrainingItemTypes.Dedication));
            Singleton<AnalyticsManager>.Instance.UiElement("TRAI_005");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonCancel);
        }
    }

    #endregion

    /// <summary>
    /// Only affordability is checked here. Card count, max level and passive-mission assignment are
    /// not checked, and CheckAvailableUpgradeForType reflects them only through the button states.
    /// </summary>
    private bool canApplyTrainingCards(TrainingItemTypes type)
    {
        bool haveEnoughCurrency = Singleton<SlotManager>.Instance.getCurrencyAmount(GetTrainingCurrencyForType(type)) >= GetTrainingCostForType(type);
        return haveEnoughCurrency;
    }

    /// <summary>
    /// Spends the next level's price and the required cards, upgrades the stat, notifies the
    /// controller and analytics, reduces the local pool, and then plays the stat's particle effect.
    /// The refresh flag stays true for the whole x + y seconds of the effect.
    /// </summary>
    private IEnumerator TrainingCardApplication(TrainingItemTypes type)
    {
        _forceStateRefreshDuringTraining = true;

        // The amount is the card count required for the next level, read before the upgrade
        // changes it.
        float amount = 0;

        switch (type) 
        {
            case TrainingItemTypes.Skill:
                amount = _skillPointsRequiredForNextLevel;
                break;

            case TrainingItemTypes.Empathy:
                amount = _empathyPointsRequiredForNextLevel;
                break;

            case TrainingItemTypes.Dedication:
                amount = _dedicationPointsRequiredForNextLevel;
                break;

        }

        string staffID = _staffCard.ProfileData.StaffTypeID.ToString();
        string reasonDetails = Constants.REASON_STAFF_UPGRADE;

        // The bundle id is built from the level before TrainingStaffUpgrade raises it, so the
        // purchase matches the price shown. Calling it after the upgrade would buy the following
        // level's bundle.
        Singleton<SlotManager>.Instance.buyBundle(SlotManager.trainingLevelupId(type, _staffDataEntry.STAFFRANK, _staffCard.getCurrentLevelForTrainingStat(type)), SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemUpgrade, Constants.SLOT_STAFFSCREEN, reasonDetails);

        _staffCard.TrainingStaffUpgrade(type, amount);

        _controller.checkDepartmentStateAfterTrainingStatChange(_profileStaffData.StaffID);
        _controller.checkStaffStateAfterTrainingStatChange(_profileStaffData, type);

        // Cards are removed from inventory as a negative change tagged as item use. The same
        // reason is what updateOwnedAmounts reacts to.
        Singleton<SlotManager>.Instance.changeInventory(type.ToString(), -((int)amount), Constants.SLOT_ITEMUSE, Constants.SLOT_STAFFSCREEN, true, Constants.REASON_TRAINING_CARD);

        Singleton<ProfileManager>.Instance.LocalProfileData.AddTrainingUsed();

        // Read after the upgrade, so analytics receive the new level.
        int currentLevel = _staffCard.ProfileData.getCurrentLevelForTrainingStat(_staffDataEntry, type);

        Singleton<AnalyticsManager>.Instance.CharactersTraining(staffID, type, currentLevel);

        int spentPoints = 0;

        switch (type) 
        {
            case TrainingItemTypes.Skill:
                spentPoints = _skillPointsRequiredForNextLevel;

                _skillPointsPool -= _skillPointsRequiredForNextLevel;
                // Clamp with max equal to the value itself only raises negatives to 0. For
                // example, a pool of 7 minus 10 required gives -3, which becomes 0, while 12 minus
                // 10 stays 2.
                _skillPointsPool = Mathf.Clamp(_skillPointsPool, 0, _skillPointsPool);
                initializeTrainingPointsInfo(_skillPointsPool, type);
                break;

            case TrainingItemTypes.Empathy:
                spentPoints = _empathyPointsRequiredForNextLevel;

                _empathyPointsPool -= _empathyPointsRequiredForNextLevel;
                _empathyPointsPool = Mathf.Clamp(_empathyPointsPool, 0, _empathyPointsPool);
                initializeTrainingPointsInfo(_empathyPointsPool, type);
                break;

            case TrainingItemTypes.Dedication:
                spentPoints = _dedicationPointsRequiredForNextLevel;

                _dedicationPointsPool -= _dedicationPointsRequiredForNextLevel;
                _dedicationPointsPool = Mathf.Clamp(_dedicationPointsPool, 0, _dedicationPointsPool);
                initializeTrainingPointsInfo(_dedicationPointsPool, type);
                break;
        }

        // The controller receives the points spent, which is the required amount and not the pool
        // difference after clamping.
        _controller.refreshTrainingPointsAfterTrainingStatChange(type, spentPoints);

        yield return new WaitForSeconds(_trainingEventParticlesWaitTimes.x);

        _trainingEventParticles[(int)type].SetActive(true);

        yield return new WaitForSeconds(_trainingEventParticlesWaitTimes.y);

        _trainingEventParticles[(int)type].SetActive(false);

        _forceStateRefreshDuringTraining = false;
        yield break;
    }

    #endregion

    /// <summary>
    /// Meant to be called repeatedly from outside. While a training effect is playing it recomputes
    /// all upgrade and consumable button states; otherwise it does nothing.
    /// </summary>
    public void checkForForceTrainingStateRefresh()
    {
        if (!_forceStateRefreshDuringTraining)
        {
            return;
        }

        checkAvailableUpgrades();
        checkConsumableButtonsState();
    }

    #endregion

    #region OnClick

    /// <summary>
    /// The controller performs the back transition before the analytics event is sent.
    /// </summary>
    public void OnBackButton()
    {
        _controller.OnBackTransition();
        Singleton<AnalyticsManager>.Instance.UiElement("TRAI_001");
    }

    #endregion

    #endregion
}
