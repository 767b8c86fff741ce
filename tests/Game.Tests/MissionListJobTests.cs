using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Start;
using static Start.Boot;
using UnityEngine;
using UnityEngine.UI;

// The mission list's jobs from the booted game: opened from the hospital view's top bar and driven
// through the list's own buttons, its narrative, episode, video and pop-up scenes.
public class MissionListJobTests : BootedGame
{
    Boot BootToHospital() => BootToHospital(MissionScenes.Register);

    static int Soft => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency);
    static int Hard => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency);
    static MissionStates State(string id) => MissionManager.Instance.MissionStatus[id].missionState;

    // The passive mission's entry in the list, as the player taps it.
    static void ClickPassiveEntry(string missionId) =>
        UnityEngine.Object.FindObjectsOfType<PassiveMissionEntryButtonLogic>().Single(e => e.gameObject.activeInHierarchy && e.MissionId == missionId).OnClick();

    // Job: the list opens on the season tab; claiming the first mission ends episode 1, and the
    // donation missions of episodes 2 and 3 are donated and claimed from the list; leaving Season 1
    // queues the season end pop-up, which shows when the list closes.
    [Fact]
    public void SeasonEpisodesMoveOnThroughTheListAndTheSeasonEndPopUpShows()
    {
        using (Boot boot = BootToHospital())
        {
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            Assert.True(list.MissionController.IsInitialized());
            Assert.Equal(1, ProfileManager.Instance.LocalProfileData.CurrentMissionContainerEpisode);

            int soft = Soft;
            MissionScenes.Start(list, "Mission_001");
            Assert.Equal(soft + 100, Soft);
            Assert.Equal(MissionStates.Killed, State("Mission_001"));
            Assert.Equal(2, ProfileManager.Instance.LocalProfileData.CurrentMissionContainerEpisode);

            int hard = Hard;
            MissionScenes.Start(list, "Mission_003");
            Assert.Equal(soft + 50, Soft);
            Assert.Equal(MissionStates.CompletedWaitPrize, State("Mission_003"));
            MissionScenes.Start(list, "Mission_003");
            Assert.Equal(hard + 3, Hard);
            Assert.Equal(3, ProfileManager.Instance.LocalProfileData.CurrentMissionContainerEpisode);

            int reputation = ProfileManager.Instance.GetReputation();
            MissionScenes.Start(list, "Mission_004");
            MissionScenes.Start(list, "Mission_004");
            Assert.Equal(soft, Soft);
            Assert.Equal(reputation + 10, ProfileManager.Instance.GetReputation());
            Assert.Equal(4, ProfileManager.Instance.LocalProfileData.CurrentMissionContainerEpisode);
            Assert.Equal("Season_2", MissionManager.Instance.CurrentSeasonData.Entryid);
            Assert.Equal(MissionStates.InList, State("Mission_005"));

            list.MissionController.OnBackTransition();
            Assert.True(EngineLoop.RunUntil(() => PopUpManager.Instance.CurrentPopUpController is MissionSeasonEndController, 30 * 5), "no season end pop-up");
            EngineLoop.Run(10);
            Assert.Equal("Season 1 completed!", StoreScenes.Get<Text>(PopUpManager.Instance.CurrentPopUpController, "_titleText").text);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: a main donation mission shows its amount on the panel; with too little cash the button
    // reads the store's message and pressing it takes nothing; the passive entry shows no amount.
    [Fact]
    public void MainDonationMissionShowsItsAmount_AndRefusesWithTooLittleCash()
    {
        using (Boot boot = BootToHospital())
        {
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            MissionScenes.Start(list, "Mission_001");
            MissionDescriptionLogic panel = list.MissionDescriptionLogic;
            MissionScenes.Select(list, "Mission_003");
            Assert.True(panel.donationContainer.gameObject.activeSelf);
            Assert.Equal("50", panel.donationContainer.currencyAmount.text);
            Assert.Equal("Donate", panel.buttonText.text);

            SlotManager.Instance.removeCurrency(Soft - 49, CurrencyTypes.SoftCurrency, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_MISSIONSCREEN);
            MissionScenes.Select(list, "Mission_003");
            Assert.Equal("Not enough cash", panel.buttonText.text);
            panel.onButtonClick();
            EngineLoop.Run(30 * 3);
            Assert.Equal(49, Soft);
            Assert.Equal(MissionStates.InList, State("Mission_003"));

            // Another kind of entry hides the donation row.
            ClickPassiveEntry("Passive_001");
            Assert.False(panel.donationContainer.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the episode piece mission's start narrative opens from the list and its call to action
    // closes it; once the ambulance has run a cycle the claim pays the episode piece, the end
    // narrative shows, and its call to action queues the episode reward pop-up.
    [Fact]
    public void NarrativesFrameTheEpisodePieceMissionAndItsClaimUnlocksTheEpisode()
    {
        using (Boot boot = BootToHospital())
        {
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            MissionScenes.Start(list, "Mission_006");
            NarrativeUiLogic narrative = MissionScenes.Current<NarrativeUiLogic>();
            Assert.Equal("Paramedic", StoreScenes.Get<Text>(narrative, "_characterNameText").text);
            Assert.Equal("Our ambulance is ready to roll.", StoreScenes.Get<Text>(narrative, "_dialogLabelText").text);
            Assert.NotNull(StoreScenes.Get<Image>(MissionScenes.Current<NarrativeObjectLogic>(), "_leftCharImage").sprite);
            MissionScenes.Read(narrative);
            Assert.Null(MissionScenes.Current<MissionNarrrativeSceneController>());
            Assert.Same(list.MissionController, SceneTransitionManager.Instance.GetLastSceneControllerOnScreen());
            Assert.Equal(MissionStates.InList, State("Mission_006"));

            Assert.True(EngineLoop.RunUntil(() => State("Mission_006") == MissionStates.CompletedWaitPrize, 30 * 40), "the ambulance ran no cycle");
            EngineLoop.Run(30);
            MissionScenes.Start(list, "Mission_006");
            Assert.Equal(MissionStates.Killed, State("Mission_006"));
            Assert.Equal(1, ProfileManager.Instance.LocalProfileData.getMovieEpisodeTotalPiecesCollected("Episode_01"));
            Assert.True(ProfileManager.Instance.LocalProfileData.isMovieEpisodeUnlockedWithPieces("Episode_01"));

            narrative = MissionScenes.Current<NarrativeUiLogic>();
            Assert.Equal("Well done! Here is a piece of our story.", StoreScenes.Get<Text>(narrative, "_dialogLabelText").text);
            MissionScenes.Read(narrative);
            Assert.Null(MissionScenes.Current<MissionNarrrativeSceneController>());
            Assert.IsType<EpisodeRewardPopUpController>(PopUpManager.Instance.CurrentPopUpController);
            Assert.DoesNotContain("Mission_006", UnityEngine.Object.FindObjectsOfType<MissionEntryButtonLogic>().Where(e => e.gameObject.activeInHierarchy).Select(e => e.MissionId));
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the episode the piece unlocked is picked in the episode collection (the top bar's
    // EPISODECOLLECTION) and its video plays to its end from the video host, back to the hospital;
    // picked again and skipped, it leads back to the hospital with the collection open.
    [Fact]
    public void UnlockedEpisodePlaysFromTheEpisodeCollection()
    {
        using (Boot boot = BootToHospital())
        using (var videoHost = new AssetServerStandIn.AssetServer(Path.Combine(RepoRoot(), "MissionEvent", "StreamingAssets")))
        {
            WWW.HostOverrides[MissionScenes.VideoHost] = videoHost.HostAndPort;
            try
            {
                MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
                MissionScenes.ClaimEpisodePiece(list);
                PopUpManager.Instance.CurrentPopUpController.OnDeclineButton();
                MissionScenes.Close(list);

                // The top bar's EPISODECOLLECTION opens the collection; its first card is the episode.
                EpisodeInfoCard OpenCollection()
                {
                    boot.HospitalView.HudLogic.OnButtonClick(HospitalTopBarButtons.EPISODECOLLECTION);
                    Assert.True(EngineLoop.RunUntil(() => MissionScenes.Current<EpisodeCollectionSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "no episode collection");
                    return MissionScenes.Current<EpisodeCollectionSceneController>().GetComponentsInChildren<EpisodeInfoCard>().First();
                }

                EpisodeInfoCard card = OpenCollection();
                Assert.True(StoreScenes.Get<GameObject>(card, "_episodeSelectedButton").activeSelf);
                int loads = UnityEngine.SceneManagement.SceneManager.LoadRequests.Count;
                card.OnEpisodeSelected();

                Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.LoadRequests.Skip(loads).Contains(Boot.HospitalSceneName), 30 * 20), "the video did not end");
                Assert.Equal(new object[] { "VideoScene", Boot.HospitalSceneName }, UnityEngine.SceneManagement.SceneManager.LoadRequests.Skip(loads).ToArray());
                Assert.Contains(boot.Log, line => line.Contains("Video is finished"));
                Assert.True(ProfileManager.Instance.LocalProfileData.HasWatchedMovieEpisode("Episode_01"));

                // Skipped, the episode leads back to the hospital with the collection open again.
                Assert.True(EngineLoop.RunUntil(() => boot.HospitalViewOnScreen, 30 * 10), "no hospital");
                Assert.Null(MissionScenes.Current<EpisodeCollectionSceneController>());
                OpenCollection().OnEpisodeSelected();
                Assert.True(EngineLoop.RunUntil(() => MissionScenes.Current<VideoSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "no video");
                MissionScenes.Current<VideoSceneController>().OnSkipButton();
                Assert.True(EngineLoop.RunUntil(() => boot.HospitalViewOnScreen && MissionScenes.Current<EpisodeCollectionSceneController>() != null, 30 * 10), "the collection did not open again");
                Assert.Empty(EngineLoop.Errors);
            }
            finally
            {
                WWW.HostOverrides.Remove(MissionScenes.VideoHost);
            }
        }
    }

    // Job: a mission that needs a nurse can't start until the nurse another mission brought is
    // picked for its slot from the hospital's staff tray; the start spends her energy and the
    // donation, and the claim pays the reward.
    [Fact]
    public void StaffMissionStartsOnlyWithAPickedNurseAndSpendsHerEnergy()
    {
        using (Boot boot = BootToHospital())
        {
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            MissionScenes.Start(list, "Mission_001");
            MissionScenes.Start(list, "Mission_003");
            MissionScenes.Start(list, "Mission_003");
            ProfileStaffData nurse = ProfileManager.Instance.LocalProfileData.StaffOwned.Single(s => s.StaffTypeID == "Nurse_01");

            MissionDescriptionLogic panel = list.MissionDescriptionLogic;
            MissionEntryButtonLogic entry = MissionScenes.Select(list, "Mission_007");
            Assert.False(panel.button.interactable);
            MissionRequirementsController requirements = StoreScenes.Get<MissionRequirementsController>(entry, "_requirementsGroup");
            Assert.True(StoreScenes.Get<GameObject>(requirements, "_staffRequirementFailed").activeSelf);

            panel.missionStaffController.GetStaffSlotIndex(0).onClickSlot();
            EngineLoop.Run(10);
            StaffSlotController card = boot.HospitalView.StaffTrayManager.GetComponentsInChildren<StaffSlotController>(true).Single(c => c.CurrentStaffData == nurse);
            card.onClickSlot();
            Assert.True(panel.button.interactable);
            Assert.True(StoreScenes.Get<GameObject>(requirements, "_staffRequirementSuccess").activeSelf);
            Assert.Equal("50", panel.missionRewards[0].rewardText.text);

            int soft = Soft;
            float energy = nurse.EnergyCurrentFloat;
            panel.onButtonClick();
            EngineLoop.Run(30 * 2);
            Assert.Equal(energy - 10, nurse.EnergyCurrentFloat);
            Assert.Equal(soft - 20, Soft);
            Assert.Equal(MissionStates.CompletedWaitPrize, State("Mission_007"));
            MissionScenes.Start(list, "Mission_007");
            Assert.Equal(soft - 20 + 50, Soft);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: once the first mission is done the task tab lists an operation and a management task; the
    // management task completes (a nurse joins, the reward of a season mission, or the ambulance runs)
    // and its claim pays from the task tab; a management task of the other family takes its place.
    [Fact]
    public void TaskTabListsSecondaryMissionsAndOneIsCompletedAndClaimed()
    {
        using (Boot boot = BootToHospital())
        {
            string[] management = { "Secondary_Mgmt_01", "Secondary_Mgmt_02" };
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            MissionScenes.Start(list, "Mission_001");
            MissionScenes.Close(list);
            list = MissionScenes.OpenList(boot);
            ProfileActiveSecondaryMissionData task = SecondaryMissionManager.Instance.InListMissions.Single(m => management.Contains(m.id));
            Assert.Equal(new[] { task.id, "Secondary_Op_01" }, SecondaryMissionManager.Instance.InListMissions.Select(m => m.id).OrderBy(id => id));

            MissionScenes.Start(list, "Mission_003");
            MissionScenes.Start(list, "Mission_003");
            Assert.True(EngineLoop.RunUntil(() => task.missionState == MissionStates.CompletedWaitPrize, 30 * 40), "the task did not complete");

            MissionScenes.ShowTaskTab(list);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SecondaryMissionEntryButtonLogic>().Count(e => e.gameObject.activeInHierarchy));
            int soft = Soft;
            SecondaryMissionEntryButtonLogic entry = UnityEngine.Object.FindObjectsOfType<SecondaryMissionEntryButtonLogic>().Single(e => e.gameObject.activeInHierarchy && e.MissionId == task.id);
            entry.OnClick();
            Assert.True(list.MissionDescriptionLogic.button.interactable);
            list.MissionDescriptionLogic.onButtonClick();
            EngineLoop.Run(30 * 3);
            Assert.Equal(soft + 30, Soft);
            Assert.Equal(new[] { "Secondary_Op_01", management.Single(id => id != task.id) }, SecondaryMissionManager.Instance.InListMissions.Select(m => m.id));
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the passive mission. After the first mission the night shift is listed; with the
    // paramedic picked from the tray it starts in the ambulance and spends his energy, its rush pop-up
    // ends it for free, and its claim pays the reward.
    [Fact]
    public void PassiveMissionStartsIsRushedForFreeAndIsClaimed()
    {
        using (Boot boot = BootToHospital())
        {
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            MissionScenes.Start(list, "Mission_001");
            ClickPassiveEntry("Passive_001");
            MissionDescriptionLogic panel = list.MissionDescriptionLogic;
            panel.missionStaffController.GetStaffSlotIndex(0).onClickSlot();
            EngineLoop.Run(10);
            ProfileStaffData paramedic = ProfileManager.Instance.LocalProfileData.StaffOwned.Single();
            boot.HospitalView.StaffTrayManager.GetComponentsInChildren<StaffSlotController>(true).Single(c => c.CurrentStaffData == paramedic).onClickSlot();
            Assert.True(panel.button.interactable);

            panel.onButtonClick();
            EngineLoop.Run(30);
            PassiveMissionStatus status = PassiveMissionManager.Instance.PassiveMissionStatus["Passive_001"];
            Assert.Equal(PassiveMissionStates.Processing, status.passiveMissionState);
            Assert.Equal(90f, paramedic.EnergyCurrentFloat);

            int soft = Soft, hard = Hard;
            // The back key closes the rush pop-up alone, and the button opens it again.
            Func<bool> rushPopUp = () => PopUpManager.Instance.CurrentPopUpController is RushPassiveMissionPopUpController;
            panel.onButtonClick();
            Assert.True(EngineLoop.RunUntil(rushPopUp, 30 * 5), "no rush pop-up");
            StoreScenes.PressBack();
            Assert.False(PopUpManager.Instance.IsAnyActivePopUp());
            Assert.NotNull(StaffResearchScenes.Top<MissionMainSceneController>());
            panel.onButtonClick();
            Assert.True(EngineLoop.RunUntil(rushPopUp, 30 * 5), "no rush pop-up");
            EngineLoop.Run(10);
            PopUpManager.Instance.CurrentPopUpController.OnAcceptButton();
            EngineLoop.Run(30);
            Assert.Equal(PassiveMissionStates.CompletedWaitPrize, status.passiveMissionState);
            Assert.Equal(hard, Hard);

            panel.onButtonClick();
            EngineLoop.Run(30 * 3);
            Assert.Equal(soft + 50, Soft);
            Assert.Equal(PassiveMissionStates.Killed, status.passiveMissionState);
            StoreScenes.PressBack();
            Assert.True(EngineLoop.RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "the list did not close");
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Game time passes in whole seconds per frame.
    static void RunSeconds(int seconds)
    {
        EngineLoop.FrameTime = 1f;
        EngineLoop.Run(seconds);
        EngineLoop.FrameTime = 1f / 30f;
    }

    static BriefSceneController Brief => UnityEngine.Object.FindObjectOfType<BriefSceneController>();

    static OperationActionController Actions => UnityEngine.Object.FindObjectsOfType<OperationActionController>().FirstOrDefault(c => c.isActiveAndEnabled);

    static OperationActionBase CurrentAction => Actions == null ? null : StoreScenes.Get<OperationActionBase>(Actions, "_currentOpActionsConfig");

    static Vector2 OnScreen(Transform surface, float x, float y) => Actions.mainCamera.WorldToScreenPoint(surface.TransformPoint(new Vector3(x, y, 0f)));

    // The surgery HUD's tool button, then the action's surface: the fluid held until drained, the
    // paint stroked across.
    static void Perform(OperationActionBase action)
    {
        var tools = StoreScenes.Get<System.Collections.Generic.List<OperationHudButtonLogic>>(Brief.HudLogic, "_buttons");
        var click = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left };
        if (action is OperationSuction suction)
        {
            tools[(int)OperationToolEntries.SUCTION].GetComponent<Button>().OnPointerClick(click);
            EngineLoop.Run(6);
            SurgeryJobTests.Touch(Enumerable.Repeat(OnScreen(suction.myMeshFilter.transform, 0f, 0f), 45).ToArray());
        }
        else if (action is OperationPaint paint)
        {
            tools[(int)paint.paintTool].GetComponent<Button>().OnPointerClick(click);
            EngineLoop.Run(6);
            SurgeryJobTests.Touch(Enumerable.Range(0, 21).Select(i => OnScreen(paint.myMeshFilter.transform, -0.8f + 0.08f * i, 0f)).ToArray());
        }
    }

    Boot BootWithOperations() =>
        BootToHospital(MissionScenes.Register, HospitalScenes.Register, b => b.SceneBuilders["OperationScene"] = SurgeryScenes.BuildOperationScene);

    // The intensive care unit bought in the store and built on the first free tile, and the nurse a
    // season mission brings put in it in edit mode; once the server clock has moved on by the room's
    // cycle, the room has charged her energy and waits on its daily mission.
    static DepartmentContainerLogic IcuAfterACycle(Boot boot)
    {
        HospitalMainViewController hospital = boot.HospitalView;
        MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
        MissionScenes.Start(list, "Mission_001");
        MissionScenes.Start(list, "Mission_003");
        MissionScenes.Start(list, "Mission_003");
        MissionScenes.Close(list);
        ProfileStaffData nurse = ProfileManager.Instance.LocalProfileData.StaffOwned.Single(s => s.StaffTypeID == "Nurse_01");

        hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.SHOP);
        Assert.True(EngineLoop.RunUntil(() => HospitalScenes.Offer(DepartmentType.ICU) != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the store did not open");
        StoreOfferLogic offer = HospitalScenes.Offer(DepartmentType.ICU);
        Assert.Equal(StoreOfferState.Buyable, offer.OfferState);
        int soft = Soft;
        offer.OnOfferClick();
        offer.OnAcceptOfferClick();
        Assert.True(EngineLoop.RunUntil(() => hospital.IsInSelectionState() && !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "no tile to build on");
        DepartmentContainerLogic icu = hospital.GridLogic.DepartmentContainerList.First(c => StoreScenes.Get<bool>(c.CurrentDepartment, "_selectionModeEnabled"));
        icu.CurrentDepartment.SetRoomAsSelectedForConstruction();
        icu.CurrentDepartment.GetComponent<DepartmentConstructionSelection>().OnAccept();
        Assert.True(EngineLoop.RunUntil(() => icu.GetCurrentRoomType() == DepartmentType.ICU && icu.CurrentDepartment.gameObject.activeInHierarchy, 30 * 5), "no construction site");
        RunSeconds(31);
        Assert.Equal(soft - 100, Soft);

        hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        EngineLoop.Step();
        icu.CurrentDepartment.UiConfig.editStaffLogic.onStaffSelected(0, nurse);
        hospital.HudLogic.OnButtonClick(HospitalTopBarButtons.EDITMODE);
        DailyGrindRoom room = GrindMissionManager.Instance.GrindRooms.Single();
        Assert.Equal(DailyGrindRoom.GrindRoomState.Cycling, room.State);
        float energy = nurse.EnergyCurrentFloat;
        ClockMovesOn(room.CycleTime + 1);
        Assert.Equal(DailyGrindRoom.GrindRoomState.WaitMissionToFinsh, room.State);
        Assert.Equal(energy - 10, nurse.EnergyCurrentFloat);
        return icu;
    }

    static void ClockMovesOn(int seconds)
    {
        TimeManager.Instance.setTimeFromServer(TimeManager.Instance.CurrentTime.AddSeconds(seconds));
        EngineLoop.Run(5);
    }

    // The room's daily grind bubble, then frames until the task tab shows the room's mission.
    static MissionDescriptionLogic OpenDailyMission(DepartmentContainerLogic room)
    {
        room.CurrentDepartment.UiConfig.OnDailyGrindButtonClick();
        Assert.True(EngineLoop.RunUntil(() => MissionScenes.Current<MissionMainSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the task tab did not open");
        EngineLoop.Run(30);
        return MissionScenes.Current<MissionMainSceneController>().UILogic.MissionDescriptionLogic;
    }

    // Job: a daily grind. Once the intensive care unit's cycle has run, its daily mission waits in
    // the task tab; the room's bubble opens it there and its call to action opens the operation, done
    // through the HUD's tools. Back in the hospital the mission is completed, and its claim pays the
    // reward and starts the room's next cycle.
    [Fact]
    public void DailyGrindMissionComesFromTheIcuAndIsOperatedAndClaimed()
    {
        using (Boot boot = BootWithOperations())
        {
            DepartmentContainerLogic icu = IcuAfterACycle(boot);
            ProfileActiveGrindMissionData mission = GrindMissionManager.Instance.InListAllMissions.Single();
            Assert.Equal("Grind_ICU_01", mission.id);
            Assert.Equal(MissionStates.InList, mission.missionState);

            MissionDescriptionLogic panel = OpenDailyMission(icu);
            Assert.Equal("ICU call", panel.titleText.text);
            Assert.True(panel.button.interactable);
            panel.onButtonClick();
            Assert.True(EngineLoop.RunUntil(() => Brief != null && StoreScenes.Get<bool>(Brief, "_isInitialized"), 30 * 30), "the brief did not open");
            Brief.operationScreens[1].operationButton.onClick.Invoke();
            foreach (int step in new[] { 0, 1 })
            {
                Assert.True(EngineLoop.RunUntil(() => CurrentAction != null && !Brief.briefScreen.activeSelf && Actions.operationActionsConfig[step].opActionConfig == CurrentAction, 30 * 15), "step " + step + " did not start");
                Perform(CurrentAction);
            }
            Assert.True(EngineLoop.RunUntil(() => Brief.EndOperationScreenLogic.EndOperationScreenGO.activeSelf, 30 * 10), "the operation did not end");
            Brief.EndOperationScreenLogic.OnContinueButton();
            Assert.True(EngineLoop.RunUntil(() => Brief.ScoreScreenLogic.ScoreScreenObj.activeInHierarchy, 30 * 5), "no score screen");
            SurgeryScenes.LeaveScoreScreen(Brief.ScoreScreenLogic);
            Assert.True(EngineLoop.RunUntil(() => boot.HospitalViewOnScreen && Brief == null, 30 * 30), "the hospital did not come back");
            Assert.True(EngineLoop.RunUntil(() => mission.missionState == MissionStates.CompletedWaitPrize, 30 * 5), "the mission did not complete");

            int soft = Soft;
            panel = OpenDailyMission(boot.HospitalView.GridLogic.DepartmentContainerList.Single(c => c.GetCurrentRoomType() == DepartmentType.ICU));
            Assert.Equal(DailyGrindRoom.GrindRoomState.LockedCompleted, GrindMissionManager.Instance.GrindRooms.Single().State);
            panel.onButtonClick();
            EngineLoop.Run(30 * 3);
            Assert.Equal(soft + 40, Soft);
            Assert.Empty(GrindMissionManager.Instance.InListAllMissions);
            Assert.Equal(DailyGrindRoom.GrindRoomState.Cycling, GrindMissionManager.Instance.GrindRooms.Single().State);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Rule: a daily mission left past the room's wait fails when the task tab shows it and locks the
    // room; its dismissal pays nothing and starts the room's next cycle.
    [Fact]
    public void DailyGrindMissionLeftPastItsWaitFails_AndItsDismissalRestartsTheRoom()
    {
        using (Boot boot = BootWithOperations())
        {
            DepartmentContainerLogic icu = IcuAfterACycle(boot);
            ProfileActiveGrindMissionData mission = GrindMissionManager.Instance.InListAllMissions.Single();
            ClockMovesOn(GrindMissionManager.Instance.GrindRooms.Single().MaxTimeWaitMissionStatus + 1);

            int soft = Soft;
            MissionDescriptionLogic panel = OpenDailyMission(icu);
            Assert.Equal(MissionStates.FailedGrind, mission.missionState);
            Assert.Equal(DailyGrindRoom.GrindRoomState.LockedFail, GrindMissionManager.Instance.GrindRooms.Single().State);
            panel.onButtonClick();
            EngineLoop.Run(30);
            Assert.Equal(soft, Soft);
            Assert.Empty(GrindMissionManager.Instance.InListAllMissions);
            Assert.Equal(DailyGrindRoom.GrindRoomState.Cycling, GrindMissionManager.Instance.GrindRooms.Single().State);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}

/// <summary>
/// The mission list's scenes as the scenes hold them, built when the game loads them: the mission
/// list with its entry pools and description panel, the narrative scene and its backgrounds, the
/// episode collection and its cards, the video scene and the episode reward and season end pop-ups.
/// </summary>
static class MissionScenes
{
    const int MainPool = 10;
    const int TaskPool = 4;

    public static void Register(Boot boot)
    {
        boot.SceneBuilders["MissionMainScene"] = BuildMissionList;
        boot.SceneBuilders["MissionNarrativeScene"] = BuildNarrativeScene;
        boot.SceneBuilders["EpisodeCollectionScene"] = BuildEpisodeCollection;
        boot.SceneBuilders["VideoScene"] = BuildVideoScene;
        boot.SceneBuilders["RushPassiveMissionPopUp"] = () => StoreScenes.BuildPopUp<RushPassiveMissionPopUpController>("RushPassiveMissionPopUp");
        boot.SceneBuilders["EpisodeRewardPopUp"] = () => StoreScenes.BuildPopUp<EpisodeRewardPopUpController>("EpisodeRewardPopUp");
        boot.SceneBuilders["SeasonEndsPopUp"] = () => StoreScenes.BuildPopUp<MissionSeasonEndController>("SeasonEndsPopUp", ConfigureSeasonEnd);
        RegisterNarrativeBackground("Narrative/NarrativeHallwayObj");
        RegisterNarrativeBackground("Narrative/NarrativeWardObj");
        RegisterEpisodeCard();
    }

    /// <summary>
    /// The top bar's MISSIONS button, then frames until the list is initialized and its first
    /// selection made.
    /// </summary>
    public static MissionMainCanvasLogic OpenList(Boot boot)
    {
        boot.HospitalView.HudLogic.OnButtonClick(HospitalTopBarButtons.MISSIONS);
        Assert.True(EngineLoop.RunUntil(() => Current<MissionMainSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the mission list did not open");
        EngineLoop.Run(30);
        return Current<MissionMainSceneController>().UILogic;
    }

    /// <summary>
    /// Selects the mission's entry (closing the panel first, so the entry selects afresh), then
    /// presses the panel's button: its call to action, or its claim once done; frames run until the
    /// click's work and the reward animation are over.
    /// </summary>
    public static void Start(MissionMainCanvasLogic list, string missionId)
    {
        MissionDescriptionLogic panel = list.MissionDescriptionLogic;
        Select(list, missionId);
        Assert.True(panel.button.interactable, missionId + " can't be started");
        panel.onButtonClick();
        EngineLoop.Run(30 * 3);
    }

    /// <summary>
    /// Reads a narrative to its end: Next while lines are left (each once its text has run), then the
    /// call to action; frames run until the narrative's end flow is over.
    /// </summary>
    public static void Read(NarrativeUiLogic narrative)
    {
        GameObject next = StoreScenes.Get<GameObject>(narrative, "_nextDialogButton");
        GameObject callToAction = StoreScenes.Get<GameObject>(narrative, "_callToActionButton");
        for (int line = 0; next.activeSelf && line < 10; line++)
        {
            EngineLoop.Run(40);
            narrative.OnNextNarrativeButton();
        }
        Assert.True(callToAction.activeSelf, "the narrative shows no call to action");
        EngineLoop.Run(40);
        narrative.OnCallToActionButton();
        EngineLoop.Run(30);
    }

    // The host the video scene streams episodes from.
    public const string VideoHost = "static.hospital-game.example";

    /// <summary>
    /// The episode piece mission from the list: its start narrative read, the ambulance's next
    /// cycle waited for, the claim and the end narrative read, which queues the reward pop-up.
    /// </summary>
    public static void ClaimEpisodePiece(MissionMainCanvasLogic list)
    {
        Start(list, "Mission_006");
        Read(Current<NarrativeUiLogic>());
        Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance.MissionStatus["Mission_006"].missionState == MissionStates.CompletedWaitPrize, 30 * 40), "the ambulance ran no cycle");
        EngineLoop.Run(30);
        Start(list, "Mission_006");
        Read(Current<NarrativeUiLogic>());
    }

    /// <summary>
    /// The first mission claimed from the list, which then closes; the start pop-up of the event that
    /// the claim starts is closed once it opens (the boot registers the event's scenes).
    /// </summary>
    public static void ClaimFirstMission(Boot boot)
    {
        MissionMainCanvasLogic list = OpenList(boot);
        Start(list, "Mission_001");
        Close(list);
        Assert.True(EngineLoop.RunUntil(() => Current<MissionEvent.EventStartSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the event's start pop-up did not open");
        EventScenes.Click("CloseButton");
        EngineLoop.Run(30);
    }

    public static MissionEntryButtonLogic Select(MissionMainCanvasLogic list, string missionId)
    {
        list.MissionDescriptionLogic.onCloseClick();
        MissionEntryButtonLogic entry = UnityEngine.Object.FindObjectsOfType<MissionEntryButtonLogic>()
            .First(e => e.gameObject.activeInHierarchy && e.MissionId == missionId);
        entry.OnClick();
        return entry;
    }

    // The list's back button; frames run until the list is gone.
    public static void Close(MissionMainCanvasLogic list)
    {
        list.MissionController.OnBackTransition();
        Assert.True(EngineLoop.RunUntil(() => Current<MissionMainSceneController>() == null, 30 * 2), "the list did not close");
    }

    // The tab toggles, as the toggle group switches them.
    public static void ShowTaskTab(MissionMainCanvasLogic list)
    {
        StoreScenes.Get<Toggle>(list, "_seasonToggle").isOn = false;
        StoreScenes.Get<Toggle>(list, "_tasksToggle").isOn = true;
        list.onToggleTabSeason();
        list.onToggleTabTasks();
    }

    public static T Current<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

    static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static void BuildMissionList()
    {
        var root = new GameObject("MissionMainScene");
        root.SetActive(false);
        var controller = root.AddComponent<MissionMainSceneController>();
        var canvas = Add<MissionMainCanvasLogic>(root, "MissionMainCanvas");
        Boot.Set(controller, "_uiLogic", canvas);
        canvas.CallToActionImageGroup = ScriptableObject.CreateInstance<MissionCallToActionSpriteConfig>();
        canvas.MissionBgColorsConfig = ScriptableObject.CreateInstance<MissionCanvasBgColorsConfig>();
        Boot.Set(canvas, "_rewardsSpriteConfig", ScriptableObject.CreateInstance<MissionRewardSpriteConfig>());

        var description = Add<MissionDescriptionLogic>(canvas.gameObject, "Description");
        description.missionRewards = Enumerable.Range(0, 3).Select(i => Add<MissionRewardHelper>(description.gameObject, "Reward" + i)).ToArray();
        description._staffBoostRewardHandler = new[] { Add<StaffBoostHUDHandler>(description.gameObject, "RewardBoost") };
        var staff = Add<MissionStaffController>(description.gameObject, "Staff");
        Boot.Set(staff, "_staffCardsPrefab", StaffSlotPrefab());
        description.missionStaffController = staff;

        var content = Child(canvas.gameObject, "Content");
        Boot.Set(canvas, "_buttonLogicList", Enumerable.Range(0, MainPool).Select(i => Entry<MissionEntryButtonLogic>(content, "Mission" + i)).ToList());
        Boot.Set(canvas, "_buttonPassiveLogicList", Enumerable.Range(0, TaskPool).Select(i => Entry<PassiveMissionEntryButtonLogic>(content, "Passive" + i)).ToList());
        Boot.Set(canvas, "_buttonSecondaryLogicList", Enumerable.Range(0, TaskPool).Select(i => Entry<SecondaryMissionEntryButtonLogic>(content, "Secondary" + i)).ToList());
        Boot.Set(canvas, "_buttonGrindLogicList", Enumerable.Range(0, TaskPool).Select(i => Entry<GrindMissionEntryButtonLogic>(content, "Grind" + i)).ToList());
        FillScene(root);
        root.SetActive(true);
    }

    static void BuildNarrativeScene()
    {
        var root = new GameObject("MissionNarrativeScene");
        root.SetActive(false);
        var controller = root.AddComponent<MissionNarrrativeSceneController>();
        Boot.Set(controller, "_narrativeContainer", Child(root, "NarrativeContainer").transform);
        Boot.Set(controller, "_narrativeCamera", Add<Camera>(root, "NarrativeCamera"));
        var ui = Add<NarrativeUiLogic>(root, "NarrativeUi");
        Boot.Set(ui, "_callToActionImageGroup", ScriptableObject.CreateInstance<MissionCallToActionSpriteConfig>());
        Boot.Set(Add<ButtonGodBoxController>(ui.gameObject, "CallToActionGodBox"), "_missionGodBoxes", new System.Collections.Generic.List<GodBoxID> { GodBoxID.SnippetMissionButton });
        Boot.Set(controller, "_uiLogic", ui);
        FillScene(root);
        root.SetActive(true);
    }

    // A narrative background: its camera pivots, animator and the character and face images of both sides.
    static void RegisterNarrativeBackground(string path)
    {
        var prefab = Prefab(path.Substring(path.LastIndexOf('/') + 1));
        SceneFiller.Fill(prefab.AddComponent<NarrativeObjectLogic>(), prefab);
        Resources.RegisterPrefab(path, prefab);
    }

    static void BuildEpisodeCollection()
    {
        var root = new GameObject("EpisodeCollectionScene");
        root.SetActive(false);
        var controller = root.AddComponent<EpisodeCollectionSceneController>();
        Boot.Set(controller, "_comingSoonEpisodePrefab", EpisodeCard("ComingSoonCard"));
        FillScene(root);
        root.SetActive(true);
    }

    // The episode card the collection and the reward pop-up show: title, lock, one cover per piece and
    // the watch button.
    static void RegisterEpisodeCard()
    {
        Resources.RegisterPrefab("Episodes/EpisodeCard", EpisodeCard("EpisodeCard"));
    }

    static GameObject EpisodeCard(string name)
    {
        var prefab = Prefab(name);
        var card = prefab.AddComponent<EpisodeInfoCard>();
        Boot.Set(card, "_piecesImgs", new[] { Add<Image>(prefab, "Piece0") });
        SceneFiller.Fill(card, prefab);
        return prefab;
    }

    static void BuildVideoScene()
    {
        var root = new GameObject("VideoScene");
        root.SetActive(false);
        root.AddComponent<VideoSceneController>();
        FillScene(root);
        root.SetActive(true);
    }

    // The season end pop-up: the loaders of the finished and the new season's art.
    static void ConfigureSeasonEnd(MissionSeasonEndController popUp, GameObject root)
    {
        Boot.Set(popUp, "_loaderSeasonFinished", Add<AssetLoaderAsyncOperation>(root, "SeasonFinishedLoader"));
        Boot.Set(popUp, "_loaderSeasonNew", Add<AssetLoaderAsyncOperation>(root, "SeasonNewLoader"));
    }

    // A list entry with its own requirement markers.
    static T Entry<T>(GameObject content, string name) where T : MissionEntryButtonBase
    {
        T entry = Add<T>(content, name);
        Boot.Set(entry, "_requirementsGroup", Add<MissionRequirementsController>(entry.gameObject, "Requirements"));
        return entry;
    }

    // The staff card the mission panel's slots are made from: images by staff category and stat icons
    // by training stat, as the card holds them.
    static GameObject StaffSlotPrefab()
    {
        var prefab = Prefab("StaffSlot");
        var slot = prefab.AddComponent<StaffSlotController>();
        Boot.Set(slot, "_staffCategoryImageGroup", Enum.GetValues(typeof(StaffCategory)).Cast<StaffCategory>().Select(c => (Sprite)null).ToList());
        Boot.Set(slot, "_statIcons", new Sprite[Enum.GetValues(typeof(TrainingItemTypes)).Length]);
        var requirements = Add<StaffSlotRequirementsController>(prefab, "Requirements");
        Boot.Set(requirements, "_statIcons", new Sprite[Enum.GetValues(typeof(TrainingItemTypes)).Length]);
        Boot.Set(slot, "_requirements", requirements);
        FillScene(prefab);
        return prefab;
    }
}
