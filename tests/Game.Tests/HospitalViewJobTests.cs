using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SelriNex.Unity.Helpers.PlayerData;
using Start;
using static Start.Boot;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The hospital's jobs from the booted game: building, upgrading, rushing, cancelling, the break room,
// a floor expansion, tutorials and the seasonal decorations, driven through the hospital view's own buttons.
public class HospitalViewJobTests : BootedGame
{
    Boot _boot;

    public HospitalViewJobTests()
    {
        OpenHospital();
    }

    // Boots as the start does, with the scenes of the hospital's jobs, until the hospital view is on screen.
    void OpenHospital()
    {
        Game.Tests.SdkTests.ResetSdk();
        // Missions lead to some of the hospital's jobs: the mission list, the naming narrative and the
        // store's pop-ups, the event its first mission starts, and the god boxes.
        _boot = BootToHospital(StoreScenes.Register, HospitalScenes.Register, MissionScenes.Register, StoreScenes.RegisterNamingNarrative, EventScenes.Register, StaffResearchScenes.RegisterGodBox);
    }

    public override void Dispose()
    {
        _boot.Dispose();
        base.Dispose();
    }

    HospitalMainViewController Hospital => _boot.HospitalView;
    static int Soft => Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency);
    static int Hard => Singleton<SlotManager>.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency);
    static LocalProfileData Profile => Singleton<ProfileManager>.Instance.LocalProfileData;

    void RunUntil(Func<bool> condition, string what, int frames = 30 * 20)
    {
        Assert.True(EngineLoop.RunUntil(() => condition() || EngineLoop.Errors.Count > 0, frames) && EngineLoop.Errors.Count == 0,
            what + (EngineLoop.Errors.Count > 0 ? ": " + EngineLoop.Errors[0] : ": timed out; last log: " + string.Join(" | ", _boot.Log.Skip(Math.Max(0, _boot.Log.Count - 5)))));
    }

    // Game time passes in whole seconds per frame.
    void RunSeconds(int seconds)
    {
        EngineLoop.FrameTime = 1f;
        EngineLoop.Run(seconds);
        EngineLoop.FrameTime = 1f / 30f;
        Assert.Empty(EngineLoop.Errors);
    }

    static bool BackOnTheHospital() =>
        !Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive() && Singleton<InputManager>.Instance.NativeInputIsActive;

    List<DepartmentType> _offered;

    // The store's Departments tab through the top bar's shop button; the offer of the type, clicked and accepted.
    void BuyFromStore(DepartmentType type)
    {
        OpenStore();
        _offered = Enum.GetValues(typeof(DepartmentType)).Cast<DepartmentType>().Where(t => HospitalScenes.Offer(t) != null).ToList();
        StoreOfferLogic offer = HospitalScenes.Offer(type);
        Assert.Equal(StoreOfferState.Buyable, offer.OfferState);
        offer.OnOfferClick();
        offer.OnAcceptOfferClick();
        RunUntil(() => Hospital.IsInSelectionState() && BackOnTheHospital(), "the hospital asks where to build");
    }

    // The first covered tile that the selection lights up, clicked and its construction accepted.
    DepartmentContainerLogic BuildOnFirstFreeTile()
    {
        DepartmentContainerLogic tile = Hospital.GridLogic.DepartmentContainerList.First(c => StoreScenes.Get<bool>(c.CurrentDepartment, "_selectionModeEnabled"));
        tile.CurrentDepartment.SetRoomAsSelectedForConstruction();
        tile.CurrentDepartment.GetComponent<DepartmentConstructionSelection>().OnAccept();
        return tile;
    }

    // The tile shows a room of the type once the room's object is set up and active.
    static bool Shows(DepartmentContainerLogic tile, DepartmentType type) =>
        tile.CurrentDepartment != null && tile.CurrentDepartment.DepartmentType == type && tile.CurrentDepartment.gameObject.activeInHierarchy;

    DepartmentContainerLogic Room(DepartmentType type)
    {
        Func<DepartmentContainerLogic> find = () => Hospital.GridLogic.DepartmentContainerList.FirstOrDefault(c => c.AssetReady && c.GetCurrentRoomType() == type);
        RunUntil(() => find() != null, "a room of type " + type);
        return find();
    }

    // The room tapped, then a button of the group menu that opens over it.
    void ClickGroupMenu(DepartmentContainerLogic room, DepartmentGroupMenuButtons button)
    {
        if (room.IsDepartmentSelected())
        {
            // A tap on the selected room closes its menu; the next one opens it afresh.
            room.CurrentDepartment.OnSelectionClick();
        }
        room.CurrentDepartment.OnSelectionClick();
        DepartmentGroupMenuButtonLogic menuButton = Hospital.DepartmentGroupLogic.GetDepartmentButtonOfType(button);
        Assert.True(menuButton != null && menuButton.gameObject.activeInHierarchy, button + " is shown in the group menu");
        menuButton.OnButtonClick();
        EngineLoop.Step();
    }

    T PopUp<T>() where T : PopUpController
    {
        RunUntil(() => Singleton<PopUpManager>.Instance.CurrentPopUpController is T, typeof(T).Name + " opens");
        return (T)Singleton<PopUpManager>.Instance.CurrentPopUpController;
    }

    // A room bought in the store, placed on the first free tile and built.
    DepartmentContainerLogic BuiltRoom(DepartmentType type)
    {
        BuyFromStore(type);
        DepartmentContainerLogic tile = BuildOnFirstFreeTile();
        RunUntil(() => Shows(tile, type), "the construction site replaces the covered tile");
        RunSeconds(31);
        Assert.NotEqual(DepartmentState.OnConstruction, tile.GetCurrentRoomState());
        return tile;
    }

    [Fact]
    public void Upgrade_ThenRush_PaysTheLevelUpBundleAndAHardCurrencyRush_AndRaisesTheLevel()
    {
        DepartmentContainerLogic exam = BuiltRoom(DepartmentType.EXAMINATION_ROOM);
        int soft = Soft, hard = Hard;

        ClickGroupMenu(exam, DepartmentGroupMenuButtons.UPGRADE);
        PopUp<UpgradeConfirmationPopUpController>().OnAcceptButton();
        Assert.Equal(soft - 200, Soft);
        Assert.Equal(DepartmentState.Upgrading, exam.GetCurrentRoomState());
        RunSeconds(10);
        Assert.Equal(DepartmentState.Upgrading, exam.GetCurrentRoomState());

        // The minute's upgrade has 50 s left: a rush of 3 hard currency an hour costs 1.
        ClickGroupMenu(exam, DepartmentGroupMenuButtons.FINISH);
        PopUp<RushConfirmationPopUpController>().OnAcceptButton();
        EngineLoop.Step();
        Assert.Equal(hard - 1, Hard);
        Assert.Equal(2, exam.GetCurrentRoomLevel());
        Assert.NotEqual(DepartmentState.Upgrading, exam.GetCurrentRoomState());
        Assert.Equal(1, Profile.RushUpgrades);
    }

    [Fact]
    public void Cancel_AConstructionOrAnUpgrade_RefundsHalfItsPriceInSoftCurrency()
    {
        DepartmentContainerLogic exam = BuiltRoom(DepartmentType.EXAMINATION_ROOM);
        int soft = Soft;
        ClickGroupMenu(exam, DepartmentGroupMenuButtons.UPGRADE);
        PopUp<UpgradeConfirmationPopUpController>().OnAcceptButton();
        ClickGroupMenu(exam, DepartmentGroupMenuButtons.CANCEL);
        PopUp<SmallPopUpController>().OnAcceptButton();
        EngineLoop.Step();
        Assert.Equal(soft - 200 + 100, Soft);
        // The upgrade's minute passes with the room at its level.
        RunSeconds(61);
        Assert.Equal(1, exam.GetCurrentRoomLevel());
        Assert.NotEqual(DepartmentState.Upgrading, exam.GetCurrentRoomState());

        soft = Soft;
        BuyFromStore(DepartmentType.WARD);
        DepartmentContainerLogic ward = BuildOnFirstFreeTile();
        RunUntil(() => Shows(ward, DepartmentType.WARD), "the ward's construction site");
        ClickGroupMenu(ward, DepartmentGroupMenuButtons.CANCEL);
        PopUp<SmallPopUpController>().OnAcceptButton();
        RunUntil(() => Shows(ward, DepartmentType.COVERED), "the tile is covered again");
        Assert.Equal(soft - 100 + 50, Soft);
        Assert.Equal(0, Profile.GetOwnedRoomAmount(DepartmentType.WARD, 0));
    }

    [Fact]
    public void WardAndExaminationRoom_TheBuiltWardGivesBeds_AndTheExaminationRoomsCashIsCollected()
    {
        Room(DepartmentType.AMBULANCE_DEPT);
        BuiltRoom(DepartmentType.WARD);
        Assert.Equal(4, Hospital.FlowManager.TotalBedsAmount);

        // A recruited doctor goes into the examination room in edit mode.
        ProfileStaffData doctor = Profile.GetStaffProfileDataByID(Profile.AddNewStaff("Doctor_01", 10, 1, 1, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_REWARD));
        DepartmentContainerLogic exam = BuiltRoom(DepartmentType.EXAMINATION_ROOM);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        exam.CurrentDepartment.UiConfig.editStaffLogic.onStaffSelected(0, doctor);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);

        RunSeconds(45);
        int soft = Soft, cash = exam.CurrentDepartment.RoomBehaviour.GetCurrentResourceGenerated();
        Assert.True(cash > 0);
        exam.CurrentDepartment.UiConfig.OnCollectCashButtonClick();
        Assert.Equal(soft + cash, Soft);
    }

    // A room bought in the store and placed on the first free tile, then its construction rushed from
    // its group menu.
    DepartmentContainerLogic RushedConstruction(DepartmentType type)
    {
        BuyFromStore(type);
        DepartmentContainerLogic tile = BuildOnFirstFreeTile();
        RunUntil(() => Shows(tile, type), "the construction site of " + type);
        ClickGroupMenu(tile, DepartmentGroupMenuButtons.FINISH);
        PopUp<RushConfirmationPopUpController>().OnAcceptButton();
        EngineLoop.Step();
        Assert.NotEqual(DepartmentState.OnConstruction, tile.GetCurrentRoomState());
        return tile;
    }

    // Job: a mission's way to the store, and the rate-us question. Mission_002's call to action, once its
    // narrative is read and the name given, leaves the store alone over the hospital; the room bought
    // there is placed on the hospital, which shows its group menu. The mission claimed at the level the
    // question needs, the hospital's next focus asks it; rating opens the store page, and it is not asked again.
    [Fact]
    public void MissionCallToAction_TheRoomBoughtInTheStoreIsBuilt_ThenTheRateUsQuestionFollows()
    {
        MissionScenes.ClaimFirstMission(_boot);
        Profile.PlayerRankAndLevel.Level = 3;
        MissionMainCanvasLogic list = MissionScenes.OpenList(_boot);
        MissionScenes.Start(list, "Mission_002");
        MissionScenes.Read(MissionScenes.Current<NarrativeUiLogic>());
        StoreScenes.Click(StoreScenes.Get<GameObject[]>(PopUp<PlayerNamePopUpController>(), "_buttonObjects")[0].GetComponent<Button>());
        RunUntil(() => HospitalScenes.Offer(DepartmentType.EXAMINATION_ROOM) != null && Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() == HospitalScenes.Store
            && MissionScenes.Current<MissionMainSceneController>() == null && MissionScenes.Current<MissionNarrrativeSceneController>() == null, "the store opens alone");

        StoreOfferLogic offer = HospitalScenes.Offer(DepartmentType.EXAMINATION_ROOM);
        offer.OnOfferClick();
        offer.OnAcceptOfferClick();
        RunUntil(() => Hospital.IsInSelectionState() && BackOnTheHospital(), "the hospital asks where to build");
        DepartmentContainerLogic tile = BuildOnFirstFreeTile();
        RunUntil(() => Shows(tile, DepartmentType.EXAMINATION_ROOM), "the construction site");
        ClickGroupMenu(tile, DepartmentGroupMenuButtons.FINISH);
        PopUp<RushConfirmationPopUpController>().OnAcceptButton();
        RunUntil(() => Singleton<MissionManager>.Instance.MissionStatus["Mission_002"].missionState == MissionStates.CompletedWaitPrize, "Mission_002 completes");

        list = MissionScenes.OpenList(_boot);
        MissionScenes.Start(list, "Mission_002");
        MissionScenes.Close(list);
        PopUp<RateUsPopUpController>().OnAcceptButton();
        EngineLoop.Step();
        Assert.Equal(new[] { "market://details?id=com.example.hospitalapp" }, Application.OpenedUrls);
        Assert.True(Profile.hasShownRateUsPopUp());
        Assert.False(Singleton<PopUpManager>.Instance.IsAnyActivePopUp());
        OpenStore();
        CloseStore();
        Assert.False(Singleton<PopUpManager>.Instance.IsAnyActivePopUp());
    }

    // Job: the construction rush. While the main story is at the step of the mission that asks for an
    // examination room (the first mission claimed), that room's construction rushes for free; a later
    // construction's rush, a ward's, costs hard currency.
    [Fact]
    public void ConstructionRush_TheFirstExaminationRoomsIsFree_ALaterOneIsPaid()
    {
        MissionScenes.ClaimFirstMission(_boot);
        int hard = Hard;
        RushedConstruction(DepartmentType.EXAMINATION_ROOM);
        Assert.Equal(hard, Hard);

        RushedConstruction(DepartmentType.WARD);
        Assert.Equal(hard - 1, Hard);
        Assert.Equal(2, Profile.RushConstructions);
    }

    // The expansion mission from the list: its donation, then its claim and its end narrative, whose
    // close adds a floor up to the maximum.
    static void ClaimExpansion(MissionMainCanvasLogic list)
    {
        MissionScenes.Start(list, "Mission_Expansion_01");
        MissionScenes.Start(list, "Mission_Expansion_01");
        MissionScenes.Read(MissionScenes.Current<NarrativeUiLogic>());
    }

    // The floor placed by the expansion mission: its build button and its prerequisites' accept, which
    // pays the floor's bundle at its price, then a hard currency rush from its group menu; its tiles are
    // covered.
    void BuildFloor(int price)
    {
        DepartmentContainerLogic floor = Room(DepartmentType.EXPANSION_FLOOR);
        int soft = Soft, hard = Hard;
        floor.CurrentDepartment.UiConfig.roomUiActiveGroup.GetComponentInChildren<SingleTouchButton>().onClick.Invoke();
        RunUntil(() => HospitalScenes.FloorPrerequisites != null && HospitalScenes.FloorPrerequisites.IsInitialized(), "the floor's prerequisites open");
        GameObject accept = StoreScenes.Get<GameObject>(HospitalScenes.FloorPrerequisites, "_acceptButton");
        Assert.True(accept.activeSelf && accept.GetComponent<SingleTouchButton>().interactable);
        accept.GetComponent<SingleTouchButton>().onClick.Invoke();
        RunUntil(BackOnTheHospital, "the prerequisites close");
        Assert.Equal(soft - price, Soft);
        Assert.Equal(DepartmentState.OnConstruction, floor.GetCurrentRoomState());

        ClickGroupMenu(floor, DepartmentGroupMenuButtons.FINISH);
        PopUp<RushConfirmationPopUpController>().OnAcceptButton();
        RunUntil(() => Hospital.GridLogic.DepartmentContainerList.Take(DepartmentGridLogic.DepartmentsByRow).All(c => Shows(c, DepartmentType.COVERED)), "the new floor's tiles are covered");
        Assert.Equal(hard - 1, Hard);
    }

    // Job: a floor. The expansion mission, listed once the donation mission is claimed, places a new
    // floor with its claim (and the floor's god box, once); the floor's build button and prerequisites
    // pay its bundle and a rush builds it, a floor of covered tiles. The mission comes back once the floor
    // is built: its next claim places the second floor, the maximum, and the mission is offered no more.
    [Fact]
    public void ExpandAFloor_FromTheExpansionMissionsClaim_ItsBuildButtonAndPrerequisites_UpToTheMaximum()
    {
        MissionScenes.ClaimFirstMission(_boot);
        MissionMainCanvasLogic list = MissionScenes.OpenList(_boot);
        MissionScenes.Start(list, "Mission_003");
        MissionScenes.Start(list, "Mission_003");
        int floors = DepartmentGridLogic.HospitalFloorCount;
        ClaimExpansion(list);
        Assert.Equal(floors + 1, DepartmentGridLogic.HospitalFloorCount);
        Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.HospitalExpansion), "the floor's god box");
        MissionScenes.Close(list);
        // While the floor is unbuilt the mission is not offered, and a tap on one of its empty tiles selects nothing.
        Assert.DoesNotContain(Singleton<MissionManager>.Instance.InListMissions, mission => mission.id == "Mission_Expansion_01");
        Hospital.GridLogic.DepartmentContainerList.First(c => c.GetCurrentRoomType() == DepartmentType.EMPTY).CurrentDepartment.OnSelectionClick();
        EngineLoop.Step();
        Assert.Empty(EngineLoop.Errors);
        BuildFloor(500);
        Assert.Equal(floors + 1, DepartmentGridLogic.HospitalFloorCount);
        Assert.Equal(1, Profile.HospitalExtraFloors[0].completedExtraFloors);

        list = MissionScenes.OpenList(_boot);
        ClaimExpansion(list);
        Assert.Equal(floors + 2, DepartmentGridLogic.HospitalFloorCount);
        Assert.False(StaffResearchScenes.TapGodBox(GodBoxID.HospitalExpansion), "the floor's god box shows once");
        MissionScenes.Close(list);
        // The second floor asks for player level 2 and its bundle, out of the cash that the hospital earns.
        ReachLevel2();
        Singleton<SlotManager>.Instance.giveCurrency(1000, CurrencyTypes.SoftCurrency, PlayerDataUpdateReasons.Collection, Constants.SLOT_REWARD);
        BuildFloor(1000);
        Assert.Equal(2, Profile.HospitalExtraFloors[0].completedExtraFloors);

        Assert.DoesNotContain(Singleton<MissionManager>.Instance.InListMissions, mission => mission.id == "Mission_Expansion_01");
        Assert.Empty(EngineLoop.Errors);
    }

    static GameObject ShownTutorial => StoreScenes.Get<GameObject>(Singleton<TutorialManager>.Instance, "_currentTutorial");

    [Fact]
    public void Tutorials_EachScreenShowsItsOwnOnce_AndTheHelpButtonShowsTheLatestAgain()
    {
        Assert.StartsWith("MainHospitalScreen", ShownTutorial.name);
        Assert.True(Profile.HasTutorialBeenSeen(TutorialId.MainHospitalScreen.ToString()));

        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        Assert.StartsWith("ManagementMode", ShownTutorial.name);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        Assert.False(Singleton<TutorialManager>.Instance.RequestTutorialOnScreenLoad(TutorialId.ManagementMode));

        UnityEngine.Object.Destroy(ShownTutorial);
        Hospital.PlayerHudLogic.OnTutorialRequest();
        EngineLoop.Step();
        Assert.StartsWith("ManagementMode", ShownTutorial.name);
    }

    // Job: the info menu. The top bar's INFO button opens it, and one press of the back key closes it.
    [Fact]
    public void InfoMenu_OneBackClosesIt()
    {
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.INFO);
        Assert.True(Hospital.HospitalInfoMenuLogic.IsActive);
        StoreScenes.PressBack();
        Assert.False(Hospital.HospitalInfoMenuLogic.IsActive);
    }

    static TutorialListSceneController TutorialList => UnityEngine.Object.FindObjectOfType<TutorialListSceneController>();

    // Job: the tutorial list. The info screen's tutorial button opens it with a row for each tutorial
    // of the data, titled in the player's language; a row's tap shows its tutorial, and the list's
    // back button closes it.
    [Fact]
    public void TutorialList_FromTheInfoScreen_HasARowForEachTutorial_AndATapShowsIt()
    {
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.INFO);
        StoreScenes.Get<Button>(Hospital.HospitalInfoMenuLogic, "_tutorialButton").onClick.Invoke();
        RunUntil(() => TutorialList != null && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition(), "the tutorial list opens");

        TutorialListElement[] rows = TutorialList.GetComponentsInChildren<TutorialListElement>();
        Assert.Equal(new[] { "Your hospital", "Managing staff", "Missions", "Stories", "Surgery", "The store", "Hospital info", "Episodes" },
            rows.Select(row => StoreScenes.Get<Text>(row, "_tutorialTitleText").text));
        rows[4].OnTutorialRequest();
        Assert.StartsWith("Surgery", ShownTutorial.name);

        TutorialList.transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
        RunUntil(() => TutorialList == null && !Singleton<SceneTransitionManager>.Instance.IsAnyAdditiveSceneActive(), "the tutorial list closes");
    }

    [Fact]
    public void SeasonalDecorations_TheRunningSeasonDecoratesTheHospitalOnOpening()
    {
        SeasonalDecorationsManager seasons = Singleton<SeasonalDecorationsManager>.Instance;
        RunUntil(() => StoreScenes.Get<List<GameObject>>(seasons, "_decorationsInScene").Count == 2, "the season's decorations are placed");

        Assert.True(seasons.IsAnySeasonDecorationActive);
        List<GameObject> placed = StoreScenes.Get<List<GameObject>>(seasons, "_decorationsInScene");
        Assert.Equal(new[] { "Snow(Clone)", "RoofSnow(Clone)" }, placed.Select(d => d.name));
        Assert.Same(StoreScenes.Get<Transform>(seasons, "_anchorForEnvironmentDecorations"), placed[0].transform.parent);
        Assert.Same(StoreScenes.Get<Transform>(seasons, "_anchorForRoofDecorations"), placed[1].transform.parent);
    }

    void OpenStore()
    {
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.SHOP);
        RunUntil(() => HospitalScenes.Store != null && HospitalScenes.Store.IsInitialized() && HospitalScenes.Offer(DepartmentType.AMBULANCE_DEPT) != null
            && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition(), "the store opens on its departments");
    }

    void CloseStore()
    {
        StoreScenes.PressBack();
        RunUntil(() => BackOnTheHospital() && HospitalScenes.Store == null, "the store closes");
    }

    // The player's level goes up as a surgery's reputation reward raises it.
    void ReachLevel2()
    {
        Singleton<ProfileManager>.Instance.UpdateReputation(100, true, PlayerDataUpdateReasons.PlayerLevelUp);
        Profile.savePlayerRankAndLevel(Hospital);
        Assert.Equal(2, Profile.PlayerRankAndLevel.Level);
    }

    [Fact]
    public void Prerequisites_ALockedRoomShowsWhatItNeeds_AndOpensOnceTheyAreMet()
    {
        OpenStore();
        StoreOfferLogic breakRoom = HospitalScenes.Offer(DepartmentType.BREAK_ROOM);
        Assert.Equal(StoreOfferState.NotReputationEnough, breakRoom.OfferState);
        Assert.Equal(StoreOfferState.NotReputationEnough, HospitalScenes.Offer(DepartmentType.RESEARCH_DEPT).OfferState);

        breakRoom.OnPrerequisitesButtonPressed();
        RunUntil(() => HospitalScenes.Prerequisites != null && HospitalScenes.Prerequisites.IsInitialized(), "the break room's prerequisites open");
        var rows = new[] { StoreScenes.Get<DepartmentPrerequisiteDataLogic>(HospitalScenes.Prerequisites, "_prerequisiteReputation") }
            .Concat(StoreScenes.Get<Transform>(HospitalScenes.Prerequisites, "_prerequisitesAnchor").GetComponentsInChildren<DepartmentPrerequisiteDataLogic>(true))
            .Select(r => StoreScenes.Get<Text>(r, "PrerequisiteRequiredAmount").text + (StoreScenes.Get<GameObject>(r, "PrerequisiteIsCompletedCheck").activeSelf ? " done" : "")).ToList();
        // The player's level against the room's, and the ambulance's level.
        Assert.Equal(new[] { "1/2", "1/1 done" }, rows);

        HospitalScenes.Prerequisites.OnBackTransition();
        RunUntil(() => HospitalScenes.Prerequisites == null && Singleton<SceneTransitionManager>.Instance.IsAvailableForTransition(), "the prerequisites close");
        HospitalScenes.Store.OnBackTransition();
        RunUntil(BackOnTheHospital, "back on the hospital");
        ReachLevel2();
        OpenStore();
        Assert.Equal(StoreOfferState.Buyable, HospitalScenes.Offer(DepartmentType.BREAK_ROOM).OfferState);
        // The research department also needs an examination room.
        Assert.Equal(StoreOfferState.NotReputationEnough, HospitalScenes.Offer(DepartmentType.RESEARCH_DEPT).OfferState);
    }

    [Fact]
    public void BreakRoom_BuiltOnceUnlocked_RestoresTheEnergyOfTheStaffPutInIt()
    {
        DepartmentContainerLogic ambulance = Room(DepartmentType.AMBULANCE_DEPT);
        ProfileStaffData paramedic = Profile.StaffOwned.Single();
        ReachLevel2();

        DepartmentContainerLogic breakRoom = BuiltRoom(DepartmentType.BREAK_ROOM);
        // A mission's work has tired the paramedic: missions spend staff energy this way.
        paramedic.updateEnergy(-40);
        float tired = paramedic.EnergyCurrentFloat;

        // In edit mode the paramedic leaves the ambulance's slot for the break room's.
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        ambulance.CurrentDepartment.UiConfig.editStaffLogic.onStaffSelected(0, null);
        breakRoom.CurrentDepartment.UiConfig.editStaffLogic.onStaffSelected(0, paramedic);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        Assert.Equal(new[] { paramedic.StaffID }, breakRoom.CurrentDepartment.ProfileDepartmentData.StaffData);

        RunSeconds(61);
        // One cycle of the break room's first level.
        Assert.Equal(Math.Min(paramedic.EnergyMaximumFloat, tired + 10), paramedic.EnergyCurrentFloat);
    }

    [Fact]
    public void Refusals_AConstructionOverTheLimit_AnOfferBeyondTheBalance_AndASecondFloorWhileOneWaits()
    {
        // Two constructions at once is the player's limit: the third room's tile is refused with a warning.
        foreach (DepartmentType type in new[] { DepartmentType.EXAMINATION_ROOM, DepartmentType.WARD })
        {
            BuyFromStore(type);
            DepartmentContainerLogic site = BuildOnFirstFreeTile();
            RunUntil(() => Shows(site, type), "the construction site of " + type);
        }
        int soft = Soft;
        BuyFromStore(DepartmentType.OPERATING_ROOM);
        DepartmentContainerLogic tile = Hospital.GridLogic.DepartmentContainerList.First(c => StoreScenes.Get<bool>(c.CurrentDepartment, "_selectionModeEnabled"));
        tile.CurrentDepartment.SetRoomAsSelectedForConstruction();
        PopUp<SmallPopUpController>().OnAcceptButton();
        EngineLoop.Run(5);
        Assert.False(Hospital.IsInSelectionState());
        Assert.Equal(DepartmentType.COVERED, tile.GetCurrentRoomType());
        Assert.Equal(soft, Soft);
        Assert.Equal(0, Profile.GetOwnedRoomAmount(DepartmentType.OPERATING_ROOM, 0));

        // With less cash than its price, an offer's accept sends the player to the consumables instead.
        Singleton<SlotManager>.Instance.removeCurrency(Soft - 50, CurrencyTypes.SoftCurrency, PlayerDataUpdateReasons.ItemBought, Constants.REASON_DEPARTMENT);
        OpenStore();
        StoreOfferLogic offer = HospitalScenes.Offer(DepartmentType.OPERATING_ROOM);
        offer.OnOfferClick();
        Assert.Equal(StoreOfferState.NotCashEnough, offer.OfferState);
        offer.OnAcceptOfferClick();
        EngineLoop.Run(5);
        List<Toggle> tabs = StoreScenes.Get<List<Toggle>>(StoreScenes.Get<StoreContentLogic>(HospitalScenes.Store, "_storeContentLogic"), "_storeTabsToggleList");
        Assert.True(tabs[(int)StoreTabsType.Consumables].isOn);
        Assert.False(tabs[(int)StoreTabsType.Departments].gameObject.activeSelf);
        Assert.False(Hospital.IsInSelectionState());
        Assert.Equal(50, Soft);

        // One floor at a time: a second expansion is refused while the first waits to be built.
        int floors = DepartmentGridLogic.HospitalFloorCount;
        Assert.True(Singleton<HospitalFloorManager>.Instance.AddExpansionFloor(true, true));
        Assert.False(Singleton<HospitalFloorManager>.Instance.AddExpansionFloor(true, true));
        Assert.Equal(floors + 1, DepartmentGridLogic.HospitalFloorCount);
    }

    // Job: the store's god box of the departments that unlock content. Once the donation mission's
    // nurse is in and the nurse's mission listed, the store shows it on opening, and only once.
    [Fact]
    public void GodBox_TheStoresContentUnlockerBox_ShowsOnceTheNursesMissionIsListed()
    {
        MissionScenes.ClaimFirstMission(_boot);
        OpenStore();
        Assert.False(StaffResearchScenes.TapGodBox(GodBoxID.DepartmentContentUnlocker), "no box before the nurse's mission");
        CloseStore();

        MissionMainCanvasLogic list = MissionScenes.OpenList(_boot);
        MissionScenes.Start(list, "Mission_003");
        MissionScenes.Start(list, "Mission_003");
        MissionScenes.Close(list);
        OpenStore();
        Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.DepartmentContentUnlocker), "the content unlocker box");
        CloseStore();
        OpenStore();
        Assert.False(StaffResearchScenes.TapGodBox(GodBoxID.DepartmentContentUnlocker), "the content unlocker box shows once");
    }

    [Fact]
    public void GodVoice_TheListedMissionsVoicePointsAtTheStore_AndStartingAConstructionClosesIt()
    {
        // The voices of the listed missions show when the hospital is back on top.
        OpenStore();
        HospitalScenes.Store.OnBackTransition();
        var active = StoreScenes.Get<Dictionary<string, GodVoiceLogic>>(Hospital.GodVoiceControlerLogic, "_activeGodVoices");
        RunUntil(() => BackOnTheHospital() && active.Count > 0, "back on the hospital, with its voices");
        Assert.Equal(new[] { "GV_Mission_002" }, active.Keys);
        Assert.Equal("Build an examination room from the store", active["GV_Mission_002"].text.text);

        BuyFromStore(DepartmentType.EXAMINATION_ROOM);
        BuildOnFirstFreeTile();
        Assert.Empty(active);
    }

    [Fact]
    public void Highlights_TheMissionsHighlightLightsTheStoreButton_UntilThePlayerTapsIt()
    {
        // Opening the mission's entry in the missions list asks for its highlights.
        Singleton<HighlightManager>.Instance.RequestHighlightSequence("Mission_002");
        GameObject storeButton = StoreScenes.Get<GameObject>(Hospital.HudLogic, "_storeButton");
        var highlight = storeButton.GetComponent<ButtonHighlightController>();
        Assert.True(highlight.HighlightObject.activeSelf);
        Assert.Equal("Mission_002", Profile.LatestHighlightMissionSelected);

        highlight.RequestHighlightInteraction();
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.SHOP);
        Assert.False(highlight.HighlightObject.activeSelf);
        Assert.Equal(string.Empty, Profile.LatestHighlightMissionSelected);
    }

    [Fact]
    public void StaffSwap_InARoomThatHasJustGoneIdle_StartsItsCycleAgainAtTheGameTime()
    {
        DepartmentContainerLogic ambulance = Room(DepartmentType.AMBULANCE_DEPT);
        ProfileStaffData paramedic = Profile.StaffOwned.Single();
        Assert.Equal(DepartmentState.Working, ambulance.GetCurrentRoomState());

        // In edit mode the paramedic is taken out of his slot, which idles the room, and put back. The
        // emptied slot's tap opens the staff tray, and the edit button leaves edit mode with it open.
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        DepartmentEditStaffLogic slots = ambulance.CurrentDepartment.UiConfig.editStaffLogic;
        slots.onStaffSelected(0, null);
        EngineLoop.Step();
        slots.StaffSlots[0].onClickSlot();
        Assert.True(Hospital.StaffTrayManager.gameObject.activeSelf);
        slots.onStaffSelected(0, paramedic);
        Hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();

        Assert.Empty(EngineLoop.Errors);
        // A tap on the room then opens it.
        ambulance.CurrentDepartment.OnSelectionClick();
        Assert.True(ambulance.IsDepartmentSelected());
        Assert.Equal(DepartmentState.Working, ambulance.GetCurrentRoomState());
        DateTime cycleStart = DateTime.FromFileTimeUtc(ambulance.CurrentDepartment.ProfileDepartmentData.WorkingStartTime);
        Assert.Equal(Singleton<HospitalSimulationManager>.Instance.CurrentSimulationTime, cycleStart, TimeSpan.FromSeconds(2));
    }

    [Fact]
    public void BuildFromStore_EveryDepartmentTypeIsOnOffer_TheBoughtRoomPaysItsBundleAndIsBuiltAfterItsDelay()
    {
        BuyFromStore(DepartmentType.EXAMINATION_ROOM);
        Assert.Equal(new[] { DepartmentType.AMBULANCE_DEPT, DepartmentType.EXAMINATION_ROOM, DepartmentType.OPERATING_ROOM, DepartmentType.WARD,
            DepartmentType.BREAK_ROOM, DepartmentType.ICU, DepartmentType.RESEARCH_DEPT }, _offered);
        // The first session shows the first-time ambulance in room 101, at work and not offered for building.
        DepartmentContainerLogic ambulance = Room(DepartmentType.AMBULANCE_DEPT);
        Assert.Equal(101, DepartmentGridLogic.GetRoomNumberFromGrid(ambulance.GridIndex));
        Assert.Equal(DepartmentState.Working, ambulance.GetCurrentRoomState());
        Assert.False(StoreScenes.Get<bool>(ambulance.CurrentDepartment, "_selectionModeEnabled"));
        int soft = Soft;
        DepartmentContainerLogic tile = BuildOnFirstFreeTile();
        RunUntil(() => Shows(tile, DepartmentType.EXAMINATION_ROOM), "the construction site replaces the covered tile");

        Assert.Equal(soft - 100, Soft);
        Assert.Equal(DepartmentState.OnConstruction, tile.GetCurrentRoomState());
        RunSeconds(31);
        // Built, and idle with no staff in it.
        Assert.Equal(DepartmentState.Blocked, tile.GetCurrentRoomState());
        Assert.Equal(-1, Singleton<ProfileManager>.Instance.GetDepartmentData(0, DepartmentGridLogic.GetRoomNumberFromGrid(tile.GridIndex)).ConstructionStartTime);
    }
}

// The objects of the scenes that the hospital's jobs open, as the scenes hold them.
static class HospitalScenes
{
    public static StoreController Store => UnityEngine.Object.FindObjectOfType<StoreController>();
    public static DepartmentPrerequisitesController Prerequisites;
    public static HospitalFloorPrerequisitesController FloorPrerequisites;

    public static void Register(Boot boot)
    {
        FloorPrerequisites = null;
        Prerequisites = null;
        boot.SceneBuilders["StoreScene"] = StoreScenes.BuildStore;
        boot.SceneBuilders["PrerequisitesScene"] = () => Prerequisites = BuildPrerequisites<DepartmentPrerequisitesController>("PrerequisitesScene");
        boot.SceneBuilders["FloorExpansionPrerequisitesScene"] = () => FloorPrerequisites = BuildPrerequisites<HospitalFloorPrerequisitesController>("FloorExpansionPrerequisitesScene");
        boot.SceneBuilders["UpgradeConfirmationPopUp"] = () => StoreScenes.BuildPopUp<UpgradeConfirmationPopUpController>("UpgradeConfirmationPopUp");
        boot.SceneBuilders["RushConfirmationPopUp"] = () => StoreScenes.BuildPopUp<RushConfirmationPopUpController>("RushConfirmationPopUp");
        boot.SceneBuilders["TutorialListScene"] = BuildTutorialList;
    }

    // The tutorial list: its controller, its back button, and the row prefab and the rows' container
    // that the scene filler makes.
    static void BuildTutorialList()
    {
        var root = new GameObject("TutorialListScene");
        root.SetActive(false);
        var list = root.AddComponent<TutorialListSceneController>();
        Child(root, "BackButton").AddComponent<Button>().onClick.AddListener(list.OnBackTransition);
        FillScene(root);
        root.SetActive(true);
    }

    public static StoreOfferLogic Offer(DepartmentType type)
    {
        if (Store == null) return null;
        return Store.GetComponentsInChildren<StoreOfferLogic>(true).FirstOrDefault(o =>
            Singleton<DataManager>.Instance.StoreOfferDepartmentsEntriesDataMap.TryGetValue(StoreScenes.Get<string>(o, "_storeOfferId") ?? "", out var data) && data.DEPARTMENTTYPE == type);
    }

    // The prerequisites screen: its controller, the reputation row and the prefabs of the staff and department
    // rows; the floor's screen also has its accept button.
    static T BuildPrerequisites<T>(string name) where T : DepartmentPrerequisitesController
    {
        var root = new GameObject(name);
        root.SetActive(false);
        T controller = root.AddComponent<T>();
        var prefabs = Child(root, "Prefabs");
        prefabs.SetActive(false);
        foreach (string row in new[] { "_prerequisiteStaff", "_prerequisiteDepartment", "_prerequisiteDepartmentLevel" })
        {
            var rowPrefab = Child(prefabs, row.TrimStart('_'));
            SceneFiller.Fill(rowPrefab.AddComponent<DepartmentPrerequisiteDataLogic>(), rowPrefab);
            Boot.Set(controller, row, rowPrefab);
        }
        if (controller is HospitalFloorPrerequisitesController)
        {
            var accept = Child(root, "AcceptButton");
            accept.AddComponent<SingleTouchButton>();
            Boot.Set(controller, "_acceptButton", accept);
        }
        SceneFiller.Fill(controller, root);
        root.SetActive(true);
        return controller;
    }
}
