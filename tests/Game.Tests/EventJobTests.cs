using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MissionEvent;
using Start;
using static Start.Boot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The mission event played from the booted game on the shipped data: the event icon of the hospital
// view, the start pop-up, the event world, its missions, milestones and rewards, and the end screen.
public class EventJobTests : BootedGame
{
    const string EventId = "Event_01";

    static int Soft => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency);
    static int Hard => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency);
    static MissionEventManager Events => MissionEventManager.Instance;
    static MissionEventProfileData Saved => ProfileManager.Instance.LocalProfileData.ProfileMissionEventData[EventId];

    Boot BootToHospital() => BootToHospital(MissionScenes.Register, EventScenes.Register, StaffResearchScenes.RegisterGodBox);

    // The event's unlock mission claimed from the mission list, which then closes.
    static void ClaimUnlockMission(Boot boot)
    {
        MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
        MissionScenes.Start(list, "Mission_001");
        list.MissionController.OnBackTransition();
    }

    Boot BootAndClaimUnlockMission()
    {
        Boot boot = BootToHospital();
        ClaimUnlockMission(boot);
        return boot;
    }

    static void RunUntil(Func<bool> condition, string what, int seconds = 5) =>
        Assert.True(EngineLoop.RunUntil(condition, 30 * seconds), what + string.Concat(EngineLoop.Errors.Select(e => "\n" + e)));

    static void RunUntilOnScreen<T>() where T : SceneController =>
        RunUntil(() => EventScenes.Current<T>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), typeof(T).Name + " is not on screen");

    static void WaitForStartPopUp()
    {
        RunUntilOnScreen<EventStartSceneController>();
        EngineLoop.Run(10);
    }

    // The rewards pop-up shows each reward in turn; its continue button goes on, then closes it.
    static string ContinueRewardsPopUp()
    {
        RunUntil(() => PopUpManager.Instance.CurrentPopUpController is EventRewardsPopUpController, "no rewards pop-up");
        string title = GameObject.Find("rewardTitleText").GetComponent<Text>().text;
        EventScenes.Click("ContinueButton");
        EngineLoop.Run(10);
        return title;
    }

    // The first entry goes through the event's narrative; its call to action opens the event hospital,
    // whose event button claims the welcome milestone at once.
    static void EnterEventWorldThroughTheNarrative()
    {
        WaitForStartPopUp();
        EventScenes.Click("GoToEventButton");
        RunUntilOnScreen<MissionNarrrativeSceneController>();
        // The player reads the line to its end before the call to action answers.
        EngineLoop.Run(30 * 3);
        EventScenes.Current<NarrativeUiLogic>().OnCallToActionButton();
        RunUntilOnScreen<EventHospitalMainViewController>();
    }

    // Job: the event starts on schedule once its unlock mission is claimed. Its button shows up with
    // the time left, the progress and the badge of the welcome milestone to claim, and opens the start
    // pop-up by itself once that day, on the first-time panel with the milestones.
    [Fact]
    public void EventStartsWhenItsUnlockMissionIsClaimed_AndItsButtonOpensTheStartPopUp()
    {
        using (Boot boot = BootToHospital())
        {
            EngineLoop.Run(30 * 2);
            Assert.False(Events.IsAnyEventActive);
            Assert.False(GameObject.Find("EventIcon").transform.Find("EventButton").gameObject.activeSelf);

            ClaimUnlockMission(boot);
            WaitForStartPopUp();
            Assert.True(Events.IsAnyEventActive);
            Assert.Equal(EventId, Events.CurrentEvent.status.Id);
            Assert.True(Events.CurrentEvent.SeenTodayEventStartPopUp);
            Assert.True(GameObject.Find("EventButton").activeInHierarchy);
            Assert.NotEmpty(GameObject.Find("Timer").GetComponent<Text>().text);
            Assert.Equal(1f, GameObject.Find("TimeAndProgress").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, GameObject.Find("ProgressBar").GetComponent<Slider>().value);
            Assert.Equal(1f, GameObject.Find("Notification").GetComponent<CanvasGroup>().alpha);

            Assert.True(GameObject.Find("FirstTime").activeSelf);
            Assert.False(GameObject.Find("EventStart").transform.Find("CurrentStatus").gameObject.activeSelf);
            Assert.Equal(new[] { "EarnedNotClaimed", "NotEarned", "NotEarned" }, EventScenes.MilestoneCells());

            EventScenes.Click("CloseButton");
            EngineLoop.Run(30 * 2);
            Assert.Null(EventScenes.Current<EventStartSceneController>());
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: screens opened at once. The mission list asked for in the frame that the start pop-up is
    // asked for: each loads with its own controller. The store closed as the list opens: the list
    // still loading gets no focus, and nothing throws.
    [Fact]
    public void ScreensOpenedTogether_EachHasItsOwnController_AndOnlyALoadedOneGetsFocus()
    {
        using (Boot boot = BootToHospital(MissionScenes.Register, EventScenes.Register, StoreScenes.Register))
        {
            int loads = SceneManager.LoadRequests.Count;
            ClaimUnlockMission(boot);
            RunUntil(() => SceneManager.LoadRequests.Skip(loads).Contains("EventStart"), "the start pop-up is asked for");
            boot.HospitalView.HudLogic.OnButtonClick(HospitalTopBarButtons.MISSIONS);
            RunUntil(() => EventScenes.Current<MissionMainSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), "the list opens");
            Assert.IsType<MissionMainSceneModel>(EventScenes.Current<MissionMainSceneController>().SceneModel);
            Assert.Equal(SceneIndexEnum.EventStart, EventScenes.Current<EventStartSceneController>().SceneModel.sceneIndex);
            SceneTransitionManager.Instance.CloseAllAditiveScenes();
            RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), "the screens close");

            EngineLoop.Run(30);
            StoreController store = StoreScenes.OpenStore(boot);
            store.OnBackTransition();
            boot.HospitalView.HudLogic.OnButtonClick(HospitalTopBarButtons.MISSIONS);
            RunUntil(() => EventScenes.Current<StoreController>() == null && EventScenes.Current<MissionMainSceneController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), "the list opens as the store closes");
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the start pop-up leads through the narrative into the event hospital, where the welcome
    // milestone is paid through the rewards pop-up and the department grid offers its mission. Back in
    // the hospital the pop-up stays shut that day; the next day it opens on the current-status panel,
    // whose "Go to event" leads to the event hospital, where a tap on the department opens its mission.
    [Fact]
    public void StartPopUpLeadsThroughTheNarrativeIntoTheEventHospital_AndShowsTheStatusTheNextDay()
    {
        using (Boot boot = BootAndClaimUnlockMission())
        {
            int soft = Soft;
            EnterEventWorldThroughTheNarrative();
            Assert.Equal("Welcome reward", ContinueRewardsPopUp());
            Assert.Equal(soft + 300, Soft);
            Assert.Null(PopUpManager.Instance.CurrentPopUpController);
            Assert.True(Events.IsInEventWorld);
            Assert.True(Saved.SeenCurrentEventNarrative);
            Assert.Equal("Available", EventScenes.DepartmentState());
            Assert.Equal("0/1", GameObject.Find("missionsCompleted").GetComponent<Text>().text);
            Assert.Equal(new[] { "Claimed", "NotEarned", "NotEarned" }, EventScenes.MilestoneCells());

            EventScenes.Click("EventButton");
            RunUntilOnScreen<HospitalMainViewController>();
            EngineLoop.Run(30 * 3);
            Assert.False(Events.IsInEventWorld);
            Assert.Null(EventScenes.Current<EventStartSceneController>());

            TimeManager.Instance.setTimeFromServer(TimeManager.Instance.CurrentTime.AddDays(1));
            EventScenes.Click("EventButton");
            RunUntilOnScreen<EventHospitalMainViewController>();
            EventScenes.Click("EventButton");
            WaitForStartPopUp();
            Assert.True(GameObject.Find("CurrentStatus").activeSelf);
            Assert.False(GameObject.Find("EventStart").transform.Find("FirstTime").gameObject.activeSelf);
            Assert.True(Events.CurrentEvent.SeenTodayEventStartPopUp);

            EventScenes.Click("GoToEventButton");
            RunUntilOnScreen<EventHospitalMainViewController>();
            EventScenes.Click(EventScenes.DepartmentId);
            RunUntilOnScreen<EventMissionSceneController>();
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: an event mission taken from the department, donated for and claimed: it pays its money, its
    // event reputation raises the score, the milestone reached is reported earned and then paid
    // through the rewards pop-up, and the department and milestones show it done. The event's first
    // mission god box leads to the department, and the first claim's god box follows; each shows once.
    // The later department's mission then reaches the top milestone, and the progress stays full.
    [Fact]
    public void EventMissionDonatedAndClaimedRaisesTheScoreAndPaysTheMilestoneReached()
    {
        using (Boot boot = BootAndClaimUnlockMission())
        {
            EnterEventWorldThroughTheNarrative();
            ContinueRewardsPopUp();
            var reached = new System.Collections.Generic.List<string>();
            Events.OnMilestoneReached += reward => reached.Add(reward.Id + ":" + reward.state);
            // Its tap opens the first department's mission.
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.EventFirstMissionStart), "the first mission's god box");
            RunUntilOnScreen<EventMissionSceneController>();
            EngineLoop.Run(30);
            MissionDescriptionLogic panel = EventScenes.Current<MissionDescriptionLogic>();
            Assert.Equal("Supplies drive", panel.titleText.text);
            int soft = Soft;
            panel.button.onClick.Invoke();
            // The panel looks at its mission every half second and turns its button into the claim.
            EngineLoop.Run(30);
            Assert.Equal(soft - 100, Soft);
            Assert.Equal(MissionStates.CompletedWaitPrize, MissionEventMissionManager.Instance.MissionStatus["EventMission_001"].missionState);

            int hard = Hard;
            int sent = SelriNex.Unity.Spil.Instance.Events.Count;
            panel.button.onClick.Invoke();
            Assert.Equal("First milestone", ContinueRewardsPopUp());
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.EventFirstMissionComplete), "the first claim's god box");
            Assert.Equal(soft - 50, Soft);
            Assert.Equal(hard + 10, Hard);
            Assert.Equal(10, Events.CurrentEvent.playerProgress.Score);
            Assert.Equal(new[] { "Tier_2:NotClaimed" }, reached);
            Assert.Equal(new[] { "Tier_1", "Tier_2" }, Saved.EventEarnedRewards);
            Assert.Equal(MissionStates.Killed, Saved.EventMissionStates["EventMission_001"].missionState);

            RunUntil(() => EventScenes.Current<EventMissionSceneController>() == null, "the mission panel stays open");
            EngineLoop.Run(30);
            // The claim that queued the first claim's god box does not go on to start the mission.
            Assert.DoesNotContain(SelriNex.Unity.Spil.Instance.Events.Skip(sent), e => e.data.TryGetValue("element", out object element) && "MISS_002".Equals(element));
            Assert.Equal("Ended", EventScenes.DepartmentState());
            Assert.Equal("1/1", GameObject.Find("missionsCompleted").GetComponent<Text>().text);
            Assert.Equal(new[] { "Claimed", "Claimed", "NotEarned" }, EventScenes.MilestoneCells());
            Assert.All(new[] { GodBoxID.EventFirstMissionStart, GodBoxID.EventFirstMissionComplete }, id => Assert.True(ProfileManager.Instance.LocalProfileData.HasGodBoxBeenSeen(id)));

            // The later department's mission, once it is built, brings the score to the top milestone.
            // Minutes a frame: the server check finds no answer in time and asks to retry, over the claim.
            EngineLoop.FrameTime = 60f;
            RunUntil(() => EventScenes.DepartmentState(EventScenes.LaterDepartmentId) == "Available", "the later department is not built");
            EngineLoop.FrameTime = 1f / 30f;
            EventScenes.Click(EventScenes.LaterDepartmentId);
            RunUntilOnScreen<EventMissionSceneController>();
            EngineLoop.Run(30);
            panel = EventScenes.Current<MissionDescriptionLogic>();
            panel.button.onClick.Invoke();
            EngineLoop.Run(30);
            panel.button.onClick.Invoke();
            PopUpManager.Instance.CurrentPopUpController.OnAcceptButton();
            Assert.Equal("Second milestone", ContinueRewardsPopUp());
            Assert.Equal(20, Events.CurrentEvent.playerProgress.Score);
            Assert.Equal(1f, Events.CurrentEvent.playerProgress.ProgressPercent);
            Assert.Equal(new[] { "Claimed", "Claimed", "Claimed" }, EventScenes.MilestoneCells());
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: an hour into the event, the department released at two hours shows Locked with the time
    // to its new cases; at its release it is built for an hour, then it offers its mission.
    [Fact]
    public void LaterDepartmentIsLockedUntilItsRelease_ThenBuilt_ThenAvailable()
    {
        using (Boot boot = BootAndClaimUnlockMission())
        {
            WaitForStartPopUp();
            DateTime release = Events.CurrentEvent.status.StartTime.AddHours(2);
            TimeManager.Instance.setTimeFromServer(release.AddHours(-1));
            EnterEventWorldThroughTheNarrative();
            ContinueRewardsPopUp();
            Text timer = GameObject.Find(EventScenes.LaterDepartmentId).transform.Find("timerLabel").GetComponent<Text>();
            Assert.Equal("Locked", EventScenes.DepartmentState(EventScenes.LaterDepartmentId));
            Assert.Equal("New cases in", timer.text);

            EngineLoop.FrameTime = 60f;
            RunUntil(() => EventScenes.DepartmentState(EventScenes.LaterDepartmentId) != "Locked", "still locked");
            Assert.True(TimeManager.Instance.CurrentTime >= release);
            Assert.Equal("Upgrading", EventScenes.DepartmentState(EventScenes.LaterDepartmentId));
            Assert.Equal("Building in progress", timer.text);
            RunUntil(() => EventScenes.DepartmentState(EventScenes.LaterDepartmentId) != "Upgrading", "still building");
            Assert.True(TimeManager.Instance.CurrentTime >= release.AddHours(1));
            Assert.Equal("Available", EventScenes.DepartmentState(EventScenes.LaterDepartmentId));
            Assert.Equal(2, Saved.EventDepartments[EventScenes.LaterDepartmentId].currentEvo);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the event's end. The event started and its welcome milestone was left unclaimed; when the
    // game is played again after the event's end, the event button stays hidden and the end screen
    // opens by itself. Its claim pays the pending milestone, then the event's progress and event
    // currency are reset and the screen closes.
    [Fact]
    public void EventEndScreenPaysWhatIsPendingThenResetsTheEvent()
    {
        DateTime end;
        using (Boot boot = BootAndClaimUnlockMission())
        {
            WaitForStartPopUp();
            EventScenes.Click("CloseButton");
            EngineLoop.Run(30);
            end = Events.CurrentEvent.status.EndTime;
        }
        Game.Tests.SdkTests.ResetSdk();

        using (var boot = new Boot(RepoRoot(), _temp))
        {
            EventScenes.Register(boot);
            boot.BuildIntroScene();
            // The server's clock of this session, a day after the end, once the boot's server checks are done.
            RunUntil(() => DataManager.Instance != null && DataManager.Instance.IsDataReady, "no data", 60);
            TimeManager.Instance.setTimeFromServer(end.AddDays(1));
            RunUntilOnScreen<EventEndSceneController>();
            Assert.False(Events.IsAnyEventActive);
            Assert.Equal(EventId, Events.PreviousEvent.status.Id);
            Assert.False(GameObject.Find("EventIcon").transform.Find("EventButton").gameObject.activeSelf);
            EngineLoop.Run(10);
            Assert.Equal(new[] { "EarnedNotClaimed", "NotEarned", "NotEarned" }, EventScenes.MilestoneCells());

            int soft = Soft;
            EventScenes.Click("ClaimButton");
            Assert.Equal("Welcome reward", ContinueRewardsPopUp());
            RunUntil(() => EventScenes.Current<EventEndSceneController>() == null, "the end screen stays open");
            Assert.Equal(soft + 300, Soft);
            Assert.False(ProfileManager.Instance.LocalProfileData.ProfileMissionEventData.ContainsKey(EventId));
            Assert.Equal(0, SlotManager.Instance.getCurrencyAmount(CurrencyTypes.EventCurrency));
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the event ends while the player is in the event hospital. The end screen opens there, and its
    // claim leads back to the hospital, where a tap on a room opens it. Before the event ends, the back key
    // leaves the event hospital's mission, then asks to exit the game.
    [Fact]
    public void EventEndedInTheEventHospital_TheEndScreensClaimLeadsBackToTheHospital_WhereARoomOpensOnTap()
    {
        using (Boot boot = BootAndClaimUnlockMission())
        {
            EnterEventWorldThroughTheNarrative();
            ContinueRewardsPopUp();
            // The first mission's god box leads to the department's mission, which the back key closes.
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.EventFirstMissionStart), "the first mission's god box");
            RunUntilOnScreen<EventMissionSceneController>();
            StoreScenes.PressBack();
            RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), "the mission stays open");
            // With nothing open, one back press raises the exit prompt, and the next closes it.
            StoreScenes.PressBack();
            RunUntil(() => PopUpManager.Instance.CurrentPopUpController is SmallPopUpController, "no exit prompt");
            StoreScenes.PressBack();
            Assert.False(PopUpManager.Instance.IsAnyActivePopUp());
            TimeManager.Instance.setTimeFromServer(Events.CurrentEvent.status.EndTime.AddDays(1));
            RunUntilOnScreen<EventEndSceneController>();
            EventScenes.Click("ClaimButton");
            RunUntil(() => !Events.IsInEventWorld && boot.HospitalViewOnScreen && SceneTransitionManager.Instance.IsAvailableForTransition(), "the hospital did not come back");

            DepartmentContainerLogic ambulance = boot.HospitalView.GridLogic.DepartmentContainerList.First(c => c.GetCurrentRoomType() == DepartmentType.AMBULANCE_DEPT);
            ambulance.CurrentDepartment.OnSelectionClick();
            Assert.True(ambulance.IsDepartmentSelected());
            Assert.Empty(EngineLoop.Errors);
        }
    }
}

/// <summary>
/// The event's scenes as the scenes hold them, built when the game loads them: the event button of the
/// hospital view, the start pop-up, the event hospital with its department grid and milestones, the
/// event mission panel, the rewards pop-up and the end screen.
/// </summary>
static class EventScenes
{
    public const string DepartmentId = "EventDept_01";
    // The department released two hours into the event, then built.
    public const string LaterDepartmentId = "EventDept_02";

    public static void Register(Boot boot)
    {
        boot.SceneBuilders["EventStart"] = BuildEventStart;
        boot.SceneBuilders["EventHospital"] = BuildEventHospital;
        boot.SceneBuilders["EventMissionScene"] = BuildEventMission;
        boot.SceneBuilders["EventRewardPopUpScene"] = BuildRewardsPopUp;
        boot.SceneBuilders["EventEnd"] = BuildEventEnd;
    }

    public static T Current<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    public static void Click(string buttonName) => GameObject.Find(buttonName).GetComponent<Button>().onClick.Invoke();

    static object TimeAndProgress(GameObject parent)
    {
        object progress = new EventTimeAndProgressController();
        Boot.Set(progress, "_container", Group(parent, "TimeAndProgress"));
        var timer = Child(parent, "Timer").AddComponent<TimeLabelLogic>();
        timer.TextLabel = timer.gameObject.AddComponent<Text>();
        Boot.Set(progress, "_timer", timer);
        Boot.Set(progress, "_playerProgress", Child(parent, "ProgressBar").AddComponent<AnimatedSlider>());
        Boot.Set(progress, "_playerProgressValue", Child(parent, "ProgressValue").AddComponent<Text>());
        return progress;
    }

    // The start pop-up: the first-time panel with the milestones, the current-status panel, and the
    // buttons to the event world and to close.
    static void BuildEventStart()
    {
        GameObject root = Root("EventStart");
        var controller = root.AddComponent<EventStartSceneController>();
        GameObject firstTime = Child(root, "FirstTime");
        MilestoneStrip(firstTime.AddComponent<EventStartFirstTimeController>(), "_lastItemPrefab");
        GameObject status = Child(root, "CurrentStatus");
        Boot.Set(status.AddComponent<EventStartCurrentStatusController>(), "_eventProgressController", TimeAndProgress(status));
        Boot.Set(controller, "_firstTimeContainer", firstTime);
        Boot.Set(controller, "_currentStatusController", status);
        OnClick(Child(root, "GoToEventButton"), controller.GoToEventWorld);
        OnClick(Child(root, "CloseButton"), controller.OnBackTransition);
        Wake(root);
    }

    // The event hospital: its view controller and camera, the managers that live in the scene, the
    // department grid with the event's department, the milestone strip and the event button back to
    // the hospital.
    static void BuildEventHospital()
    {
        GameObject root = Root("EventHospital");
        var controller = root.AddComponent<EventHospitalMainViewController>();
        controller.mainCameraForScene = Child(root, "MainCamera").AddComponent<Camera>();
        controller.mainCameraForScene.tag = "MainCamera";
        Child(root, "HospitalSimulationManager").AddComponent<HospitalSimulationManager>();
        Child(root, "BoostIndicatorManager").AddComponent<BoostIndicatorManager>();
        var grid = Child(root, "EventDepartmentGrid").AddComponent<EventDepartmentGridLogic>();
        foreach (string id in new[] { DepartmentId, LaterDepartmentId })
        {
            GameObject department = Child(grid.gameObject, id);
            var logic = department.AddComponent<EventDepartmentLogic>();
            Boot.Set(logic, "_departmentId", id);
            GameObject asset = Child(department, "Asset");
            asset.AddComponent<AssetLoaderAsyncOperation>();
            Boot.Set(logic, "_departmentAssetController", asset.AddComponent<EventDepartmentAssetLogic>());
            Boot.Set(logic, "_lockedStateConfig", new[] { Group(department, "Locked") });
            Boot.Set(logic, "_availableStateConfig", new[] { Group(department, "Available") });
            Boot.Set(logic, "_readyToClaimStateConfig", new[] { Group(department, "ReadyToClaim") });
            Boot.Set(logic, "_upgrading", new[] { Group(department, "Upgrading") });
            Boot.Set(logic, "_ended", new[] { Group(department, "Ended") });
            OnClick(department, logic.OnClick);
            Resources.RegisterPrefab(id, Prefab(id));
        }
        var milestones = Child(root, "Milestones").AddComponent<EventMilestoneRewardsController>();
        MilestoneStrip(milestones, "_lastRewardItem");
        object bar = new EventMilestoneRewardsController.EventMilestoneRewardsProgressBarController();
        Boot.Set(bar, "_eventPointsEarned", Child(milestones.gameObject, "PointsEarned").AddComponent<Text>());
        Boot.Set(bar, "_eventPointsToNextReward", Child(milestones.gameObject, "PointsToNext").AddComponent<Text>());
        Boot.Set(bar, "_eventProgressBar", Child(milestones.gameObject, "ProgressBar").AddComponent<AnimatedSlider>());
        Boot.Set(bar, "_separatorPrefab", Prefab("Separator"));
        Boot.Set(bar, "_separatorsContainer", Child(milestones.gameObject, "Separators").AddComponent<RectTransform>());
        Boot.Set(bar, "_eventProgresBarValue", Child(milestones.gameObject, "ProgressValue").AddComponent<Text>());
        Boot.Set(milestones, "_eventProgressController", bar);
        Boot.BuildEventIcon(root, controller);
        FillScene(root);
        root.SetActive(true);
    }

    // The event mission panel: the mission's entry and the description panel with its button, rewards,
    // donation box and staff slots.
    static void BuildEventMission()
    {
        GameObject root = Root("EventMissionScene");
        var controller = root.AddComponent<EventMissionSceneController>();
        var entry = Child(root, "MissionEntry").AddComponent<EventMissionEntryButtonLogic>();
        Boot.Set(entry, "_bgColorsConfig", ScriptableObject.CreateInstance<MissionCanvasBgColorsConfig>());
        Boot.Set(entry, "_rewardsSpriteConfig", ScriptableObject.CreateInstance<MissionRewardSpriteConfig>());
        Boot.Set(entry, "_callToActionSpriteConfig", ScriptableObject.CreateInstance<MissionCallToActionSpriteConfig>());
        var description = Child(root, "Description").AddComponent<MissionDescriptionLogic>();
        description.button = description.gameObject.AddComponent<Button>();
        description.button.onClick.AddListener(description.onButtonClick);
        description.missionRewards = new[] { RewardSlot(description.gameObject, "Reward0"), RewardSlot(description.gameObject, "Reward1") };
        description.donationContainer = Child(description.gameObject, "Donation").AddComponent<MissionDonationLogic>();
        description.donationContainer.donationIcons = new Sprite[2];
        description.missionStaffController = Child(description.gameObject, "Staff").AddComponent<MissionStaffController>();
        GameObject staffCard = Prefab("StaffCard");
        SceneFiller.Fill(staffCard.AddComponent<StaffSlotController>(), staffCard);
        Boot.Set(description.missionStaffController, "_staffCardsPrefab", staffCard);
        Boot.Set(controller, "_missionEntryButtonLogic", entry);
        Boot.Set(controller, "_missionDescriptionLogic", description);
        Wake(root);
    }

    static MissionRewardHelper RewardSlot(GameObject parent, string name) => Child(parent, name).AddComponent<MissionRewardHelper>();

    // The rewards pop-up: the prize screen that shows each reward in turn, with its continue button.
    static void BuildRewardsPopUp()
    {
        GameObject root = Root("EventRewardPopUpScene");
        var popUp = root.AddComponent<EventRewardsPopUpController>();
        var prize = Child(root, "PrizeScreen").AddComponent<MissionCompleteScreenLogic>();
        Boot.Set(popUp, "_missionCompleteScreenLogic", prize);
        Boot.Set(popUp, "_rewardSpriteConfig", ScriptableObject.CreateInstance<MissionRewardSpriteConfig>());
        OnClick(Child(prize.gameObject, "ContinueButton"), prize.OnContinueClick);
        Wake(root);
    }

    // The end screen: the event's milestones and the button that claims what is pending.
    static void BuildEventEnd()
    {
        GameObject root = Root("EventEnd");
        var controller = root.AddComponent<EventEndSceneController>();
        var content = Child(root, "EndContent").AddComponent<EventStartFirstTimeController>();
        MilestoneStrip(content, "_lastItemPrefab");
        Boot.Set(controller, "_eventEndContent", content);
        OnClick(Child(root, "ClaimButton"), controller.ClaimAllPendingRewards);
        Wake(root);
    }

    // A strip of milestone cells: its scroll view, the container the cells go in and the cell prefabs.
    static void MilestoneStrip(Component strip, string lastCellField)
    {
        var items = Child(strip.gameObject, "Items").AddComponent<RectTransform>();
        var scroll = strip.gameObject.AddComponent<ScrollRect>();
        scroll.content = items;
        Boot.Set(strip, "_tableView", scroll);
        Boot.Set(strip, "_itemsContainer", items);
        Boot.Set(strip, "_cellPrefab", MilestoneCell("MilestoneCell"));
        Boot.Set(strip, lastCellField, MilestoneCell("LastMilestoneCell"));
    }

    static EventMilestoneRewardItem MilestoneCell(string name)
    {
        GameObject cell = Prefab(name);
        var item = cell.AddComponent<EventMilestoneRewardItem>();
        Boot.Set(item, "rewardSpriteConfig", ScriptableObject.CreateInstance<MissionRewardSpriteConfig>());
        Boot.Set(item, "notEarnedState", new[] { Group(cell, "NotEarned") });
        Boot.Set(item, "earnedButNotClaimedState", new[] { Group(cell, "EarnedNotClaimed") });
        Boot.Set(item, "alreadyClaimedState", new[] { Group(cell, "Claimed") });
        SceneFiller.Fill(item, cell);
        return item;
    }

    static readonly string[] CellStates = { "NotEarned", "EarnedNotClaimed", "Claimed" };
    static readonly string[] DepartmentStates = { "Locked", "Available", "ReadyToClaim", "Upgrading", "Ended" };

    // The state each milestone cell on screen shows: the name of its visible state group.
    public static string[] MilestoneCells() => UnityEngine.Object.FindObjectsOfType<EventMilestoneRewardItem>()
        .Where(cell => cell.gameObject.activeInHierarchy && cell.transform.parent.name == "Items")
        .Select(cell => Visible(cell.gameObject, CellStates)).ToArray();

    public static string DepartmentState(string id = DepartmentId) => Visible(GameObject.Find(id), DepartmentStates);

    static string Visible(GameObject owner, string[] states) =>
        owner.GetComponentsInChildren<CanvasGroup>(true).Single(g => states.Contains(g.name) && g.alpha == 1f).name;

    static CanvasGroupConfig Group(GameObject parent, string name)
    {
        var config = new CanvasGroupConfig();
        Boot.Set(config, "canvas", Child(parent, name).AddComponent<CanvasGroup>());
        return config;
    }

    static void OnClick(GameObject target, UnityAction action) => target.AddComponent<Button>().onClick.AddListener(action);

    static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    // The rest of the scene's references filled as the scene file holds them, then the scene wakes.
    static void Wake(GameObject root)
    {
        FillScene(root);
        root.SetActive(true);
    }

}
