using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Start;
using static Start.Boot;
using UnityEngine;
using UnityEngine.UI;

// Staff and research jobs from the booted game: the staff collection, the staff detail and training
// screen, recruitment through the store, energy coming back over time, research topics, tree and
// details, and the god boxes of the research flow, driven through the screens' own buttons.
public class StaffResearchJobTests : BootedGame
{
    Boot BootToHospital() => BootToHospital(StaffResearchScenes.Register);

    static LocalProfileData Profile => Singleton<ProfileManager>.Instance.LocalProfileData;

    static int Hard => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency);
    static int Soft => SlotManager.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency);

    static T Field<T>(object target, string name) => StoreScenes.Get<T>(target, name);

    // Job: recruit through a box. The folder takes the box's price, grants the rolled reward, shows
    // its card, and once flipped leads back to the store's recruitment tab; with no currency left the
    // next buy is refused and sends the player to the currencies tab.
    [Fact]
    public void RecruitmentBoxGrantsItsRollAndLeadsBackToTheStore()
    {
        using (Boot boot = BootToHospital())
        {
            StoreController store = StaffResearchScenes.OpenRecruitmentTab(boot);
            Assert.Equal(20, Hard);
            int staff = Profile.StaffOwned.Count;

            StoreRecruitmentController recruitment = StaffResearchScenes.BuyBox(store, "GBox_Recruit01");
            Assert.Equal(0, Hard);
            bool nurse = Profile.GetStaffProfileDataByType("Nurse_01") != null;
            Assert.Equal(nurse ? staff + 1 : staff, Profile.StaffOwned.Count);
            Assert.Equal(nurse ? 0 : 5, SlotManager.Instance.getItemAmount("Skill"));

            StaffResearchScenes.OpenFolderAndFlip(recruitment);
            Assert.True(Field<GameObject>(recruitment, "_backButton").activeSelf);
            Assert.Equal(nurse, Field<GameObject>(recruitment, "_staffCollectionButton").activeSelf);
            Assert.Equal(nurse, recruitment.GetComponentsInChildren<StaffInfoCard>().Any(c => c.StaffID == Profile.GetStaffProfileDataByType("Nurse_01")?.StaffID));

            recruitment.OnBackTransition();
            Assert.True(EngineLoop.RunUntil(() => SceneTransitionManager.Instance.GetLastSceneControllerOnScreen() is StoreController s && s != store, 30 * 5), "the store did not come back");
            store = (StoreController)SceneTransitionManager.Instance.GetLastSceneControllerOnScreen();
            Assert.Equal(StoreTabsType.Recruitment, store.StoreModel.storeInitTab);
            EngineLoop.Run(30);

            StoreOfferLogic offer = StaffResearchScenes.Offer(store, "GBox_Recruit01");
            offer.OnOfferClick();
            Assert.Equal(StoreOfferState.NotCashEnough, offer.OfferState);
            offer.OnAcceptOfferClick();
            EngineLoop.Run(30);
            Assert.Equal(0, Hard);
            Assert.True(store.GetComponentsInChildren<Toggle>(true).First(t => t.name == "Tab" + StoreTabsType.Currencies).isOn);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<StoreRecruitmentController>());
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: a duplicate recruit gives its cards. The research team box gives a doctor and research
    // resources; bought again, the doctor is a duplicate and the duplicate card of its rank is granted
    // and shown in the doctor's card; the folder then leads to the staff collection.
    [Fact]
    public void DuplicateRecruitGivesTheCardsOfItsRank()
    {
        using (Boot boot = BootToHospital())
        {
            StoreController store = StaffResearchScenes.OpenRecruitmentTab(boot);
            StaffResearchScenes.OpenFolderAndFlip(StaffResearchScenes.BuyBox(store, "GBox_Research01"));
            Assert.Equal(900, Soft);
            Assert.NotNull(Profile.GetStaffProfileDataByType("Doctor_01"));
            Assert.Equal(2, SlotManager.Instance.getItemAmount(SlotManager.researchItemId(ResearchResourceType.Bloodbag)));
            Assert.Equal(2, SlotManager.Instance.getItemAmount(SlotManager.researchItemId(ResearchResourceType.Stethoscope)));
            int staff = Profile.StaffOwned.Count;

            StoreRecruitmentController recruitment = StaffResearchScenes.BuyBox(StaffResearchScenes.BackToStore(), "GBox_Research01");
            StaffResearchScenes.OpenFolderAndFlip(recruitment);
            Assert.Equal(800, Soft);
            Assert.Equal(staff, Profile.StaffOwned.Count);
            Assert.Equal(10, SlotManager.Instance.getItemAmount(TrainingItemTypes.Dedication.ToString()));
            Assert.Equal(4, SlotManager.Instance.getItemAmount(SlotManager.researchItemId(ResearchResourceType.Bloodbag)));
            StaffInfoCard doctorCard = recruitment.GetComponentsInChildren<StaffInfoCard>().Single(c => c.StaffID == Profile.GetStaffProfileDataByType("Doctor_01").StaffID);
            Assert.Equal(TrainingItemTypes.Dedication, doctorCard.GetComponentInChildren<GachaSkillCardLogic>().getTrainingItemType());
            Assert.True(Field<GameObject>(recruitment, "_staffCollectionButton").activeSelf);

            recruitment.OnStaffCollection();
            Assert.True(EngineLoop.RunUntil(() => SceneTransitionManager.Instance.GetLastSceneControllerOnScreen() is StaffCollectionController, 30 * 5), "the staff collection did not open");
            Assert.Empty(EngineLoop.Errors);
        }
    }

    static List<StaffInfoCard> Cards(StaffCollectionController collection) =>
        Enumerable.Range(0, Field<RectTransform>(collection, "_contentAnchor").childCount)
            .Select(i => Field<RectTransform>(collection, "_contentAnchor").GetChild(i).GetComponent<StaffInfoCard>()).ToList();

    static Toggle Tab(StaffCollectionController collection, StaffCategory category) => Field<List<Toggle>>(collection, "_staffTabs")[(int)category];

    // Job: the staff collection. Every staff type has a card, the owned ones first and open to their
    // detail; a category tab shows only that category; a sort button reorders the cards.
    [Fact]
    public void StaffCollectionFiltersSortsAndOpensTheDetail()
    {
        using (Boot boot = BootToHospital())
        {
            StaffCollectionController collection = StaffResearchScenes.OpenCollection(boot);
            List<StaffInfoCard> cards = Cards(collection);
            Assert.Equal(Singleton<DataManager>.Instance.StaffConfigurationDataMap.Count, cards.Count);
            ProfileStaffData paramedic = Profile.GetStaffProfileDataByType("Paramedic_01");
            Assert.Equal(paramedic.StaffID, cards[0].StaffID);
            Assert.All(cards.Skip(1), card => Assert.False(card.ButtonStaffMoreInfoScene.interactable));

            Tab(collection, StaffCategory.DOCTOR).isOn = true;
            Assert.Equal(new[] { "Doctor_01" }, cards.Where(c => c.gameObject.activeSelf).Select(c => CardType(collection, c)));
            Tab(collection, StaffCategory.NONE).isOn = true;
            Assert.All(cards, card => Assert.True(card.gameObject.activeSelf));

            collection.onButtonSortByRarity();
            Assert.Equal("Surgeon_01", CardType(collection, Cards(collection)[0]));
            collection.onButtonSortByAvailability();
            collection.onButtonSortByAvailability();
            Assert.Equal(paramedic.StaffID, Cards(collection).Last().StaffID);

            cards.Single(c => c.StaffID == paramedic.StaffID).onStaffMoreInfoSceneButtonClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<StaffMoreInfoSceneController>() != null, 30 * 5), "the staff detail did not open");
            EngineLoop.Run(5);
            TrainingCanvasLogic detail = StaffResearchScenes.Top<StaffMoreInfoSceneController>().CanvasLogic;
            Assert.Equal(paramedic.StaffID, Field<StaffInfoCard>(detail, "_staffCard").StaffID);
            Assert.Equal(Constants.GetDepartmentLocalizedNameByCategory(DepartmentType.AMBULANCE_DEPT), Field<Text>(detail, "_taskAssignedTo").text);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    static string CardType(StaffCollectionController collection, StaffInfoCard card) =>
        Field<Dictionary<StaffDataEntriesData, StaffInfoCard>>(collection, "_staffCardsCreated").Single(pair => pair.Value == card).Key.Stafftypeid;

    // The server clock moves on by that much; the screens refresh energy every 3 seconds.
    static void ClockMovesOn(TimeSpan span)
    {
        TimeManager.Instance.setTimeFromServer(TimeManager.Instance.CurrentTime + span);
        EngineLoop.Run(4 * 30);
    }

    // Job: train a stat, and energy coming back. With the duplicate doctor's Dedication cards, the
    // doctor's detail screen trains Dedication for the level's price: the level rises, the cards are
    // spent and the energy maximum grows by the level's boost, and the gap refills one point per
    // cycle. Skill, short of cards, offers more cards instead of training.
    [Fact]
    public void DedicationTrainingRaisesMaxEnergyAndTheGapRefillsOverTime()
    {
        using (Boot boot = BootToHospital())
        {
            StoreController store = StaffResearchScenes.OpenRecruitmentTab(boot);
            StaffResearchScenes.OpenFolderAndFlip(StaffResearchScenes.BuyBox(store, "GBox_Research01"));
            StoreRecruitmentController recruitment = StaffResearchScenes.BuyBox(StaffResearchScenes.BackToStore(), "GBox_Research01");
            StaffResearchScenes.OpenFolderAndFlip(recruitment);
            recruitment.OnStaffCollection();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<StaffCollectionController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the staff collection did not open");
            ProfileStaffData doctor = Profile.GetStaffProfileDataByType("Doctor_01");
            Cards(StaffResearchScenes.Top<StaffCollectionController>()).Single(c => c.StaffID == doctor.StaffID).onStaffMoreInfoSceneButtonClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<StaffMoreInfoSceneController>() != null, 30 * 5), "the staff detail did not open");
            EngineLoop.Run(5);
            TrainingCanvasLogic detail = StaffResearchScenes.Top<StaffMoreInfoSceneController>().CanvasLogic;
            Assert.False(detail.TrainingButtonList[(int)TrainingItemTypes.Skill].gameObject.activeSelf);
            Assert.True(Field<List<Button>>(detail, "_getMoreCardsButtonList")[(int)TrainingItemTypes.Skill].gameObject.activeSelf);
            Button train = detail.TrainingButtonList[(int)TrainingItemTypes.Dedication];
            Assert.True(train.gameObject.activeSelf && train.interactable);
            Assert.Equal(100f, doctor.EnergyMaximumFloat);

            int soft = Soft;
            detail.OnDedicationCardUsed();
            EngineLoop.Run(5);
            Assert.Equal(soft - 50, Soft);
            Assert.Equal(0, SlotManager.Instance.getItemAmount(TrainingItemTypes.Dedication.ToString()));
            Assert.Equal(1, doctor.getCurrentLevelForTrainingStat(TrainingItemTypes.Dedication));
            Assert.Equal(110f, doctor.EnergyMaximumFloat);
            Assert.Equal(100f, doctor.EnergyCurrentFloat);

            ClockMovesOn(TimeSpan.FromMinutes(5));
            Assert.Equal(105f, doctor.EnergyCurrentFloat);
            ClockMovesOn(TimeSpan.FromHours(1));
            Assert.Equal(110f, doctor.EnergyCurrentFloat);
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // The store's departments tab, the type's offer bought, the first free tile the hospital lights up
    // built on, and the server clock moved on by the construction's time.
    static void BuildFromStore(Boot boot, DepartmentType type, int seconds)
    {
        StaffResearchScenes.TopBar(boot, HospitalTopBarButtons.SHOP);
        Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<StoreController>() != null && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the store did not open");
        StoreController store = StaffResearchScenes.Top<StoreController>();
        store.GetComponentsInChildren<Toggle>(true).First(t => t.name == "Tab" + StoreTabsType.Departments).isOn = true;
        EngineLoop.Run(30);
        StoreOfferLogic offer = store.GetComponentsInChildren<StoreOfferLogic>(true)
            .First(o => Singleton<DataManager>.Instance.StoreOfferDepartmentsEntriesDataMap.TryGetValue(Field<string>(o, "_storeOfferId") ?? "", out var data) && data.DEPARTMENTTYPE == type);
        Assert.Equal(StoreOfferState.Buyable, offer.OfferState);
        offer.OnOfferClick();
        offer.OnAcceptOfferClick();
        HospitalMainViewController hospital = boot.HospitalView;
        Assert.True(EngineLoop.RunUntil(() => hospital.IsInSelectionState() && !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "no tile to build on");
        DepartmentContainerLogic tile = hospital.GridLogic.DepartmentContainerList.First(c => Field<bool>(c.CurrentDepartment, "_selectionModeEnabled"));
        tile.CurrentDepartment.SetRoomAsSelectedForConstruction();
        tile.CurrentDepartment.GetComponent<DepartmentConstructionSelection>().OnAccept();
        Assert.True(EngineLoop.RunUntil(() => tile.GetCurrentRoomType() == type, 30 * 5), "no construction site");
        ClockMovesOn(TimeSpan.FromSeconds(seconds));
        Assert.NotEqual(DepartmentState.OnConstruction, tile.GetCurrentRoomState());
    }

    // The research team box's doctor and resources bought; once the player is level 2, an examination
    // room and then a research department built from the store (the department asks for both).
    static void ResearchTeamAndRoom(Boot boot)
    {
        StaffResearchScenes.OpenFolderAndFlip(StaffResearchScenes.BuyBox(StaffResearchScenes.OpenRecruitmentTab(boot), "GBox_Research01"));
        StaffResearchScenes.Home(boot);
        // The player's level goes up as a surgery's reputation reward raises it.
        Singleton<ProfileManager>.Instance.UpdateReputation(100, true, PlayerDataUpdateReasons.PlayerLevelUp);
        Profile.savePlayerRankAndLevel(boot.HospitalView);
        BuildFromStore(boot, DepartmentType.EXAMINATION_ROOM, 31);
        BuildFromStore(boot, DepartmentType.RESEARCH_DEPT, 61);
    }

    static ResearchNodeStatus Node(string id) => ResearchNodeManager.Instance.ResearchNodeStatus[id];

    static int Resource(ResearchResourceType type) => SlotManager.Instance.getItemAmount(SlotManager.researchItemId(type));

    // Job: research a node. The research mission is not in the list, even after the first mission,
    // until a research department is built. With the research team box's doctor and resources, once
    // the player is level 2 and has built an examination room and then a research department from the
    // store (the department asks for both), the research mission is started: its call to action opens
    // the topic list, and the tree and the node's details open through the research god boxes; the
    // doctor is picked from the tray, and the start spends the node's price, resource and energy and
    // grants its reputation. Once its boost has run, the claim god box claims it: the node completes,
    // the next one opens and the doctor is freed, but the mission is not done yet. The next node,
    // started from the tree and, once run, claimed through the mission's call to action again, then
    // the topic's reward claimed in the tree (the tree levels up), complete it. Back in the hospital
    // the research button shows: its god box, then the button, open the topics. Each god box is
    // shown once.
    [Fact]
    public void ResearchNodeStartsWithTheRecruitedDoctorAndIsClaimedAfterItsBoost()
    {
        using (Boot boot = BootToHospital())
        {
            MissionScenes.ClaimFirstMission(boot);
            MissionMainCanvasLogic list = MissionScenes.OpenList(boot);
            Assert.DoesNotContain("MI068_Research", UnityEngine.Object.FindObjectsOfType<MissionEntryButtonLogic>().Where(e => e.gameObject.activeInHierarchy).Select(e => e.MissionId));
            MissionScenes.Close(list);
            ResearchTeamAndRoom(boot);
            Assert.Equal(2, Profile.PlayerRankAndLevel.Level);
            ProfileStaffData doctor = Profile.GetStaffProfileDataByType("Doctor_01");

            ResearchDetailsSceneController details = StaffResearchScenes.FirstNodeWithTheDoctor(boot);
            Assert.False(StaffResearchScenes.ResearchButton(boot).activeSelf);
            Assert.Equal(ResearchNodeStates.InList, Node("008.001").researchNodeState);
            Assert.Equal(ResearchNodeStates.Dormant, Node("008.002").researchNodeState);
            Assert.Equal(doctor.StaffID, ResearchNodeManager.Instance.ProcessingResearch["008.001"].staffIds[0]);

            int soft = Soft, bloodbags = Resource(ResearchResourceType.Bloodbag), reputation = Singleton<ProfileManager>.Instance.GetReputation();
            details.GetComponentInChildren<ResearchNodeStartButtonLogic>().OnButtonClick();
            Assert.True(EngineLoop.RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "the details did not close");
            Assert.Equal(ResearchNodeStates.Processing, Node("008.001").researchNodeState);
            Assert.Equal(soft - 100, Soft);
            Assert.Equal(bloodbags - 1, Resource(ResearchResourceType.Bloodbag));
            Assert.Equal(reputation + 10, Singleton<ProfileManager>.Instance.GetReputation());
            Assert.Equal(90f, doctor.EnergyCurrentFloat);
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.ResearchRunning), "the running research god box");

            ClockMovesOn(TimeSpan.FromMinutes(61));
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.ResearchClaim), "the claim god box");
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchTreeWindowSceneController>() != null, 30 * 5), "the tree did not open after the claim");
            EngineLoop.Run(30);
            Assert.Equal(ResearchNodeStates.Completed, Node("008.001").researchNodeState);
            Assert.Equal(ResearchNodeStates.InList, Node("008.002").researchNodeState);
            Assert.False(UsedStaffManager.Instance.IsBusy(doctor.StaffID));
            Assert.Equal(new[] { "008.001" }, Profile.ListResearchTopics["008"].currentCompletedPath);

            Assert.False(StaffResearchScenes.TapGodBox(GodBoxID.ResearchNode), "the node god box shows once");
            Assert.Equal(MissionStates.InList, MissionManager.Instance.MissionStatus["MI068_Research"].missionState);

            StaffResearchScenes.Top<ResearchTreeWindowSceneController>().ResearchTreeItems["008.002"].OnClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchDetailsSceneController>() != null, 30 * 5), "the next node's details did not open");
            StaffResearchScenes.PickTheDoctor(boot, StaffResearchScenes.Top<ResearchDetailsSceneController>()).GetComponentInChildren<ResearchNodeStartButtonLogic>().OnButtonClick();
            Assert.True(EngineLoop.RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "the next node's details did not close");
            ClockMovesOn(TimeSpan.FromMinutes(61));
            StaffResearchScenes.StartResearchMission(boot);
            StaffResearchScenes.Top<ResearchTopicsWindowSceneController>().GetComponentsInChildren<ResearchTopicListItem>().First().OnClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchTreeWindowSceneController>() != null, 30 * 5), "the topic did not open its tree");
            EngineLoop.Run(5);
            StaffResearchScenes.Top<ResearchTreeWindowSceneController>().ResearchTreeItems["008.002"].OnClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchDetailsSceneController>() != null, 30 * 5), "the node to claim did not open");
            EngineLoop.Run(5);
            StaffResearchScenes.Top<ResearchDetailsSceneController>().GetComponentInChildren<ResearchNodeStartButtonLogic>().OnButtonClick();
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchTreeWindowSceneController>() != null, 30 * 5), "the tree did not open after the next claim");
            EngineLoop.Run(30);
            Assert.Equal(MissionStates.InList, MissionManager.Instance.MissionStatus["MI068_Research"].missionState);

            StaffResearchScenes.Top<ResearchTreeWindowSceneController>().ResearchTreeItems["008.002_price"].OnClick();
            Assert.True(EngineLoop.RunUntil(() => MissionManager.Instance.MissionStatus["MI068_Research"].missionState == MissionStates.CompletedWaitPrize, 30 * 10), "the topic's reward did not complete the mission");
            Assert.Equal(2, Profile.ListResearchTopics["008"].treeLevel);

            StaffResearchScenes.Home(boot);
            Assert.True(StaffResearchScenes.ResearchButton(boot).activeSelf);
            Assert.True(StaffResearchScenes.TapGodBox(GodBoxID.ResearchTopics), "the research button's god box");
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchTopicsWindowSceneController>() != null, 30 * 5), "the god box did not open the topics");
            StaffResearchScenes.Home(boot);
            StaffResearchScenes.TopBar(boot, HospitalTopBarButtons.RESEARCH);
            Assert.True(EngineLoop.RunUntil(() => StaffResearchScenes.Top<ResearchTopicsWindowSceneController>() != null, 30 * 5), "the research button did not open the topics");
            Assert.All(new[] { GodBoxID.ResearchTopics, GodBoxID.ResearchTree, GodBoxID.ResearchNode, GodBoxID.ResearchRunning, GodBoxID.ResearchClaim }, id => Assert.True(Profile.HasGodBoxBeenSeen(id)));
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // Job: the game played again while research runs. The doctor who runs the first node sits in the
    // research room; the next session loads the hospital with that room, the doctor in it and the
    // node still running.
    [Fact]
    public void NextSessionLoadsTheResearchRoomWhileItsResearchRuns()
    {
        int doctor;
        using (Boot boot = BootToHospital())
        {
            ResearchTeamAndRoom(boot);
            StaffResearchScenes.FirstNodeWithTheDoctor(boot).GetComponentInChildren<ResearchNodeStartButtonLogic>().OnButtonClick();
            Assert.True(EngineLoop.RunUntil(() => !SceneTransitionManager.Instance.IsAnyAdditiveSceneActive(), 30 * 5), "the details did not close");
            doctor = Profile.GetStaffProfileDataByType("Doctor_01").StaffID;
        }
        Game.Tests.SdkTests.ResetSdk();
        using (Boot boot = BootToHospital())
        {
            DepartmentObjectLogic room = UnityEngine.Object.FindObjectsOfType<DepartmentObjectLogic>().Single(r => r.DepartmentType == DepartmentType.RESEARCH_DEPT);
            Assert.Equal(new[] { doctor }, room.ProfileDepartmentData.StaffData);
            Assert.Equal(ResearchNodeStates.Processing, Node("008.001").researchNodeState);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}

/// <summary>
/// The staff and research scenes as the scenes hold them, built when the game loads them.
/// </summary>
static class StaffResearchScenes
{
    public static void Register(Boot boot)
    {
        // Research is reached from the mission list, whose first mission starts the event.
        MissionScenes.Register(boot);
        EventScenes.Register(boot);
        boot.SceneBuilders["StaffCollectionScene"] = BuildStaffCollection;
        boot.SceneBuilders["StaffInfoScene"] = BuildStaffInfo;
        boot.SceneBuilders["StoreScene"] = StoreScenes.BuildStore;
        boot.SceneBuilders["GachaScene"] = BuildRecruitment;
        boot.SceneBuilders["MedicalResearchScene"] = BuildResearchTopics;
        boot.SceneBuilders["MedicalResearchTreeScene"] = BuildResearchTree;
        boot.SceneBuilders["MedicalResearchTreeDetailScene"] = BuildResearchDetails;
        RegisterGodBox(boot);
    }

    /// <summary>The god box scene's builder, for the boots that reach god boxes.</summary>
    public static void RegisterGodBox(Boot boot) => boot.SceneBuilders["GodBoxesScene"] = BuildGodBox;

    /// <summary>The scene on top of the others, if it is of that type.</summary>
    public static T Top<T>() where T : SceneController => SceneTransitionManager.Instance.GetLastSceneControllerOnScreen() as T;

    static bool Ready<T>() where T : SceneController => Top<T>() != null && SceneTransitionManager.Instance.IsAvailableForTransition();

    /// <summary>
    /// What a built research department and a player level of 2 leave in the profile: building and
    /// levelling up are the hospital's jobs.
    /// </summary>
    public static void ResearchUnlocked(HospitalMainViewController hospital)
    {
        int room = Enumerable.Range(101, 16).First(r => Singleton<ProfileManager>.Instance.GetDepartmentData(0, r) == null);
        Singleton<ProfileManager>.Instance.CreateNewDepartmentEntry(0, room, DepartmentType.RESEARCH_DEPT, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought);
        Singleton<ProfileManager>.Instance.LocalProfileData.FinishConstructionInDepartment(0, room);
        Singleton<ProfileManager>.Instance.UpdateReputation(100, true, Constants.SLOT_MISSIONSCREEN, SelriNex.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Collection);
        Singleton<ProfileManager>.Instance.LocalProfileData.savePlayerRankAndLevel(hospital);
    }

    /// <summary>The hospital view's top bar button of that kind, shown on screen, clicked.</summary>
    public static void TopBar(Boot boot, HospitalTopBarButtons kind) =>
        boot.HospitalView.GetComponentsInChildren<HospitalTopBarButtonLogic>().First(button => button.buttonType == kind).OnButtonClick();

    /// <summary>
    /// The top bar's departments button, which closes the scene on top, until only the hospital is left
    /// or a god box that the hospital asks for holds the screen.
    /// </summary>
    public static void Home(Boot boot)
    {
        for (int i = 0; i < 10 && SceneTransitionManager.Instance.IsAnyAdditiveSceneActive() && !GodBoxManager.Instance.isGodBoxOpen(); i++)
        {
            TopBar(boot, HospitalTopBarButtons.DEPARTMENTS);
            EngineLoop.Run(10);
        }
        Assert.False(SceneTransitionManager.Instance.IsAnyAdditiveSceneActive() && !GodBoxManager.Instance.isGodBoxOpen(), "the hospital view is not back on top");
    }

    /// <summary>The top bar's research button, which the boost indicator shows once the research mission is started and there is research to do.</summary>
    public static GameObject ResearchButton(Boot boot) =>
        boot.HospitalView.GetComponentsInChildren<HospitalTopBarButtonLogic>(true).Single(button => button.buttonType == HospitalTopBarButtons.RESEARCH).gameObject;

    /// <summary>
    /// With a research department: the call to action of the research mission, from the mission list,
    /// which opens the research topics.
    /// </summary>
    public static void StartResearchMission(Boot boot)
    {
        MissionScenes.Start(MissionScenes.OpenList(boot), "MI068_Research");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResearchTopicsWindowSceneController>());
    }

    /// <summary>
    /// With a research department and the research team box's doctor: the research mission started, the
    /// first node's details opened through the research god boxes, and the doctor picked for its slot
    /// from the hospital's staff tray.
    /// </summary>
    public static ResearchDetailsSceneController FirstNodeWithTheDoctor(Boot boot)
    {
        StartResearchMission(boot);
        Assert.True(TapGodBox(GodBoxID.ResearchTree), "the tree god box");
        Assert.True(TapGodBox(GodBoxID.ResearchNode), "the node god box");
        Assert.True(EngineLoop.RunUntil(() => Top<ResearchDetailsSceneController>() != null, 30 * 5), "the node's details did not open");
        return PickTheDoctor(boot, Top<ResearchDetailsSceneController>());
    }

    /// <summary>The node's first staff slot, then the research team box's doctor in the hospital's staff tray.</summary>
    public static ResearchDetailsSceneController PickTheDoctor(Boot boot, ResearchDetailsSceneController details)
    {
        details.GetComponentsInChildren<StaffSlotController>().First().onClickSlot();
        EngineLoop.Run(30);
        ProfileStaffData doctor = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType("Doctor_01");
        boot.HospitalView.StaffTrayManager.GetComponentsInChildren<StaffSlotController>().Single(slot => slot.CurrentStaffData == doctor).onClickSlot();
        EngineLoop.Run(5);
        return details;
    }

    /// <summary>Frames until the god box is on screen, then its tap; true when one was shown.</summary>
    public static bool TapGodBox(GodBoxID id)
    {
        if (!EngineLoop.RunUntil(() => Ready<GodBoxSceneController>() && GodBoxManager.Instance.CurrentGodBoxID == id, 30 * 3))
        {
            return false;
        }
        Top<GodBoxSceneController>().GetComponentInChildren<GodBoxElement>().OnInteraction();
        EngineLoop.Run(5);
        return true;
    }

    /// <summary>The top bar's staff collection button, then frames until the collection is on screen.</summary>
    public static StaffCollectionController OpenCollection(Boot boot)
    {
        TopBar(boot, HospitalTopBarButtons.STAFFCOLLECTION);
        Assert.True(EngineLoop.RunUntil(Ready<StaffCollectionController>, 30 * 5), "the staff collection did not open");
        EngineLoop.Run(5);
        return Top<StaffCollectionController>();
    }

    /// <summary>The top bar's store button, the recruitment tab, then frames until its offers are shown.</summary>
    public static StoreController OpenRecruitmentTab(Boot boot)
    {
        TopBar(boot, HospitalTopBarButtons.SHOP);
        Assert.True(EngineLoop.RunUntil(Ready<StoreController>, 30 * 5), "the store did not open");
        StoreController store = Top<StoreController>();
        store.GetComponentsInChildren<Toggle>(true).First(t => t.name == "Tab" + StoreTabsType.Recruitment).isOn = true;
        EngineLoop.Run(30);
        return store;
    }

    /// <summary>The box's offer card, its accept button, then frames until the recruitment folder is on screen.</summary>
    public static StoreRecruitmentController BuyBox(StoreController store, string boxId)
    {
        StoreOfferLogic offer = Offer(store, boxId);
        offer.OnOfferClick();
        offer.OnAcceptOfferClick();
        Assert.True(EngineLoop.RunUntil(Ready<StoreRecruitmentController>, 30 * 5), "the recruitment folder did not open");
        return Top<StoreRecruitmentController>();
    }

    public static StoreOfferLogic Offer(StoreController store, string offerId) =>
        store.GetComponentsInChildren<StoreOfferLogic>(true).First(o => StoreScenes.Get<string>(o, "_storeOfferId") == offerId);

    /// <summary>The folder's open button, the back button that flips every card, then frames until the flips are counted.</summary>
    public static void OpenFolderAndFlip(StoreRecruitmentController recruitment)
    {
        recruitment.OnUnboxRecruitmentItem();
        EngineLoop.Run(30);
        recruitment.OnBackTransition();
        EngineLoop.Run(10);
    }

    /// <summary>The folder's back button once every card is flipped, then frames until the store is back.</summary>
    public static StoreController BackToStore()
    {
        var recruitment = Top<StoreRecruitmentController>();
        recruitment.OnBackTransition();
        Assert.True(EngineLoop.RunUntil(() => SceneTransitionManager.Instance.GetLastSceneControllerOnScreen() is StoreController && SceneTransitionManager.Instance.IsAvailableForTransition(), 30 * 5), "the store did not come back");
        EngineLoop.Run(30);
        return (StoreController)SceneTransitionManager.Instance.GetLastSceneControllerOnScreen();
    }

    static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static Toggle Toggle(GameObject parent, string name, Action onSelected)
    {
        var toggle = Add<Toggle>(parent, name);
        toggle.onValueChanged.AddListener(on => { if (on) onSelected(); });
        return toggle;
    }

    // The staff collection: a tab per staff category (in the category order), the sort toggles, the
    // scroll content the cards are laid in, and the canvas drawn by the scene's camera.
    static void BuildStaffCollection()
    {
        var root = new GameObject("StaffCollectionScene");
        root.SetActive(false);
        var controller = root.AddComponent<StaffCollectionController>();
        var camera = Add<Camera>(root, "SceneCamera");
        var canvas = Add<Canvas>(root, "MainCanvas");
        canvas.worldCamera = camera;
        Boot.Set(controller, "_sceneCamera", camera);
        Boot.Set(controller, "_mainCanvas", canvas);
        var tabs = Child(canvas.gameObject, "Tabs");
        Boot.Set(controller, "_staffTabs", Enum.GetValues(typeof(StaffCategory)).Cast<StaffCategory>()
            .Select(category => Toggle(tabs, category.ToString(), () => controller.SetStaffTab((int)category))).ToList());
        var sorting = Child(canvas.gameObject, "SortingButton");
        sorting.AddComponent<Animator>();
        Boot.Set(controller, "_sortingButton", sorting.AddComponent<StaffCollectionSortingButtonLogic>());
        Boot.Set(controller, "_sortByUnlockedToggle", Toggle(sorting, "Unlocked", controller.onButtonSortByAvailability));
        Boot.Set(controller, "_sortByEnergyToggle", Toggle(sorting, "Energy", controller.onButtonSortByEnergy));
        Boot.Set(controller, "_sortByRarityToggle", Toggle(sorting, "Rarity", controller.onButtonSortByRarity));
        Boot.Set(controller, "_sortByStatsToggle", Toggle(sorting, "Stats", controller.onButtonSortByStats));
        var viewPort = Add<RectTransform>(canvas.gameObject, "ViewPort");
        Boot.Set(controller, "_viewPort", viewPort);
        Boot.Set(controller, "_contentAnchor", Add<RectTransform>(viewPort.gameObject, "Content"));
        Boot.Set(controller, "_staffCardsPrefab", StaffCardPrefab("CollectionStaffCard"));
        FillScene(root);
        root.SetActive(true);
    }

    // A card's animator: it flips on "cardSelected", and the flipped state tells the recruitment
    // screen.
    static RuntimeAnimatorController CardFlip()
    {
        var controller = new RuntimeAnimatorController { defaultState = "Back" };
        controller.states.Add(new AnimatorControllerState { name = "Back" });
        var flipped = new AnimatorControllerState { name = "Flipped" };
        flipped.behaviours.Add(ScriptableObject.CreateInstance<StoreRecruitmentCardFlip>());
        controller.states.Add(flipped);
        controller.triggerTransitions.Add(("Back", "cardSelected", "Flipped"));
        return controller;
    }

    // The folder's animator: "OpenBox" plays the opening, whose end lets the cards animate.
    static RuntimeAnimatorController FolderOpening()
    {
        var controller = new RuntimeAnimatorController { defaultState = "Closed" };
        controller.states.Add(new AnimatorControllerState { name = "Closed" });
        var opening = new AnimatorControllerState { name = "Opening", clip = new AnimationClip { length = 0.5f }, nextOnEnd = "Open" };
        opening.behaviours.Add(ScriptableObject.CreateInstance<StoreRecruitmentOnGachaFolderReady>());
        controller.states.Add(opening);
        controller.states.Add(new AnimatorControllerState { name = "Open" });
        controller.triggerTransitions.Add(("Closed", "OpenBox", "Opening"));
        return controller;
    }

    // The recruitment folder: three card pivots, the folder and its animator, a staff card per staff
    // rank (in the rank order) and a card per reward item type.
    public static void BuildRecruitment()
    {
        var root = new GameObject("GachaScene");
        root.SetActive(false);
        var controller = root.AddComponent<StoreRecruitmentController>();
        Boot.Set(controller, "_cardsPivotTransform", Enumerable.Range(0, StoreRecruitmentController.GACHA_ENTRIES_AMOUNT).Select(i => Child(root, "CardPivot" + i).transform).ToArray());
        var box = Child(root, "Folder");
        Boot.Set(controller, "_boxContainer", box);
        var boxAnimator = box.AddComponent<Animator>();
        boxAnimator.runtimeAnimatorController = FolderOpening();
        Boot.Set(controller, "_boxAnimator", boxAnimator);
        Boot.Set(controller, "_staffCardsPrefab", Enum.GetValues(typeof(StaffRank)).Cast<StaffRank>()
            .Select(rank => new CardByRarityConfig { RankForCard = rank, CardPrefabToUse = RecruitmentStaffCardPrefab(rank) }).ToArray());
        Boot.Set(controller, "_currencyCardPrefab", RecruitmentItemCardPrefab<GachaCurrencyCardLogic>("CurrencyCard"));
        Boot.Set(controller, "_consumableCardPrefab", RecruitmentItemCardPrefab<GachaConsumableCardLogic>("ConsumableCard"));
        Boot.Set(controller, "_trainingCardPrefab", RecruitmentItemCardPrefab<GachaSkillCardLogic>("TrainingCard"));
        Boot.Set(controller, "_duplicatedTrainingCardPrefab", RecruitmentItemCardPrefab<GachaSkillCardLogic>("DuplicatedTrainingCard"));
        var resourceCard = RecruitmentItemCardPrefab<GachaResearchResourceCardLogic>("ResearchResourceCard");
        Boot.Set(resourceCard.GetComponent<GachaResearchResourceCardLogic>(), "_resourceIcons", new[] { "Research/Resource_Bloodbag", "Research/Resource_Stethoscope", "Research/Resource_Vaccine" });
        Boot.Set(controller, "_researchResourceCardPrefab", resourceCard);
        FillScene(root);
        root.SetActive(true);
    }

    static GameObject RecruitmentStaffCardPrefab(StaffRank rank) => StaffCardPrefab("RecruitmentStaffCard" + rank, card =>
    {
        card.Animator = card.gameObject.AddComponent<Animator>();
        card.Animator.runtimeAnimatorController = CardFlip();
    });

    static GameObject RecruitmentItemCardPrefab<T>(string name) where T : GachaBaseCardLogic
    {
        var prefab = Prefab(name);
        prefab.AddComponent<RectTransform>();
        var card = prefab.AddComponent<T>();
        var animator = prefab.AddComponent<Animator>();
        animator.runtimeAnimatorController = CardFlip();
        Boot.Set(card, "_currencyAnimator", animator);
        FillScene(prefab);
        return prefab;
    }

    // A god box: the box the player taps to close it.
    static GameObject GodBoxPrefab(string name)
    {
        var prefab = Prefab("GodBox_" + name);
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<GodBoxElement>();
        return prefab;
    }

    // The god box scene: its loader, the dialog bubble and a pivot per bubble location; the boxes its
    // data names are registered where the loader reads them.
    static void BuildGodBox()
    {
        var root = new GameObject("GodBoxesScene");
        root.SetActive(false);
        var controller = root.AddComponent<GodBoxSceneController>();
        foreach (GodBoxDataData godBox in Singleton<DataManager>.Instance.GodboxDataMap.Values.Where(g => Resources.Load(g.Godboxpath) == null))
        {
            Resources.RegisterPrefab(godBox.Godboxpath, GodBoxPrefab(godBox.GODBOXID.ToString()));
        }
        Boot.Set(controller, "_pivotPoints", Enumerable.Range(0, 9).Select(i => Child(root, "Pivot" + i).transform).ToArray());
        FillScene(root);
        root.SetActive(true);
    }

    // The research topics: the horizontal table and its cell, two topic items to a cell.
    static void BuildResearchTopics()
    {
        var root = new GameObject("MedicalResearchScene");
        root.SetActive(false);
        var controller = root.AddComponent<ResearchTopicsWindowSceneController>();
        var table = Add<Tacticsoft.HorizontalTableView>(root, "Table");
        table.gameObject.AddComponent<RectTransform>();
        Boot.Set(controller, "_tableView", table);
        var cell = Prefab("ResearchTopicCell");
        cell.AddComponent<RectTransform>();
        var cellItem = cell.AddComponent<ResearchTopicListCellItem>();
        Boot.Set(cellItem, "researchTopicListItems", Enumerable.Range(0, 2).Select(i =>
        {
            var item = Child(cell, "Topic" + i);
            item.AddComponent<Animator>();
            return item.AddComponent<ResearchTopicListItem>();
        }).ToArray());
        FillScene(cell);
        Boot.Set(controller, "_cellPrefab", cellItem);
        FillScene(root);
        root.SetActive(true);
    }

    static object Struct(Type type, Dictionary<string, object> fields)
    {
        object boxed = Activator.CreateInstance(type);
        foreach (var field in fields)
        {
            type.GetField(field.Key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(boxed, field.Value);
        }
        return boxed;
    }

    // The research tree: its first node in the tree container, with a connection point and link on
    // each side and the animators of its links and states, the reward sprites and the boost icons.
    static void BuildResearchTree()
    {
        var root = new GameObject("MedicalResearchTreeScene");
        root.SetActive(false);
        var controller = root.AddComponent<ResearchTreeWindowSceneController>();
        var container = Add<RectTransform>(root, "TreeContainer");
        Boot.Set(controller, "_treeContainer", container);
        var node = Child(container.gameObject, "FirstNode");
        node.AddComponent<RectTransform>();
        var item = node.AddComponent<ResearchTreeItem>();
        Type connectionsType = typeof(ResearchTreeItem).GetNestedType("NodeConnections", System.Reflection.BindingFlags.NonPublic);
        Type configType = typeof(ResearchTreeItem).GetNestedType("NodeConfig", System.Reflection.BindingFlags.NonPublic);
        var connections = new Dictionary<string, object> { ["connectionsAnimator"] = Add<Animator>(node, "Connections") };
        foreach (string side in new[] { "right", "bottom", "top", "bottomRight", "topRight", "left" })
        {
            var link = Child(node, side + "Link");
            connections[side] = Struct(configType, new Dictionary<string, object> { ["container"] = link, ["connectionPoint"] = Child(node, side + "Point").transform });
        }
        Boot.Set(item, "_nodeConnections", Struct(connectionsType, connections));
        Type statesType = typeof(ResearchTreeItem).GetNestedType("NodeStatesConfig", System.Reflection.BindingFlags.NonPublic);
        Boot.Set(item, "_nodeStatesContainer", Struct(statesType, new Dictionary<string, object> { ["statesAnimator"] = Add<Animator>(node, "States") }));
        Boot.Set(item, "_rewardSpriteConfig", ScriptableObject.CreateInstance<MissionRewardSpriteConfig>());
        Boot.Set(item, "_boostIcons", new Sprite[Enum.GetValues(typeof(GameBoostType)).Length]);
        Boot.Set(item, "_requiredResourceIcons", Enumerable.Range(0, (int)ResearchResourceType.MAX).Select(i => Child(node, "Resource" + i)).ToArray());
        Boot.Set(controller, "_firstNode", item);
        FillScene(root);
        root.SetActive(true);
    }

    // The research node's details: its canvas with the start button, the staff requirements made of
    // three staff slots, the resources made of an item per needed resource, and the requirement marks.
    static void BuildResearchDetails()
    {
        var root = new GameObject("MedicalResearchTreeDetailScene");
        root.SetActive(false);
        var controller = root.AddComponent<ResearchDetailsSceneController>();
        var canvas = Add<ResearchDetailsMainCanvasLogic>(root, "DetailsCanvas");
        Boot.Set(controller, "_uiLogic", canvas);
        var start = Child(canvas.gameObject, "StartButton");
        start.AddComponent<Button>();
        Boot.Set(canvas, "_startButton", start.AddComponent<ResearchNodeStartButtonLogic>());
        var staff = Add<ResearchStaffController>(canvas.gameObject, "Staff");
        Boot.Set(staff, "_staffCardsPrefab", StaffSlotPrefab("ResearchStaffSlot"));
        Boot.Set(canvas, "_researchStaffController", staff);
        var resources = Add<ResearchResourceController>(canvas.gameObject, "Resources");
        var resourceItem = Prefab("ResearchResourceItem");
        resourceItem.AddComponent<RectTransform>();
        Boot.Set(resourceItem.AddComponent<ResearchResourceItemController>(), "_resourceIcons", new Sprite[(int)ResearchResourceType.MAX]);
        FillScene(resourceItem);
        Boot.Set(resources, "_resourceItemPrefab", resourceItem);
        Boot.Set(canvas, "_resourceController", resources);
        FillScene(root);
        root.SetActive(true);
    }

    // A staff slot: the images by staff category and stat icons by training stat, as the card holds them.
    static GameObject StaffSlotPrefab(string name)
    {
        var prefab = Prefab(name);
        prefab.AddComponent<RectTransform>();
        var slot = prefab.AddComponent<StaffSlotController>();
        Boot.Set(slot, "_staffCategoryImageGroup", Enumerable.Repeat<Sprite>(null, Enum.GetValues(typeof(StaffCategory)).Length).ToList());
        Boot.Set(slot, "_statIcons", new Sprite[Enum.GetValues(typeof(TrainingItemTypes)).Length]);
        var requirements = Add<StaffSlotRequirementsController>(prefab, "Requirements");
        Boot.Set(requirements, "_statIcons", new Sprite[Enum.GetValues(typeof(TrainingItemTypes)).Length]);
        Boot.Set(slot, "_requirements", requirements);
        var card = Add<StaffInfoCard>(prefab, "Occupied");
        card.StaffSlotContainer = card.transform;
        Boot.Set(slot, "_occupiedInfo", card);
        FillScene(prefab);
        Boot.Set(StoreScenes.Get<ButtonHighlightController>(slot, "_availableHighlightController"), "_highlightID", name + "Available");
        Boot.Set(StoreScenes.Get<ButtonHighlightController>(slot, "_occupiedHighlightController"), "_highlightID", name + "Occupied");
        return prefab;
    }

    // A staff card: the card is its own slot in the layout it is laid in.
    static GameObject StaffCardPrefab(string name, Action<StaffInfoCard> configure = null)
    {
        var prefab = Prefab(name);
        prefab.AddComponent<RectTransform>();
        var card = prefab.AddComponent<StaffInfoCard>();
        card.StaffSlotContainer = prefab.transform;
        configure?.Invoke(card);
        FillScene(prefab);
        return prefab;
    }

    // The staff detail scene: its canvas with the staff card, the three training stats (in the
    // training stat order) and the energy consumables.
    static void BuildStaffInfo()
    {
        var root = new GameObject("StaffInfoScene");
        root.SetActive(false);
        var controller = root.AddComponent<StaffMoreInfoSceneController>();
        var canvas = Add<TrainingCanvasLogic>(root, "TrainingCanvas");
        Boot.Set(controller, "_canvasLogic", canvas);
        var cardObject = Child(canvas.gameObject, "StaffCard");
        cardObject.AddComponent<RectTransform>();
        var card = cardObject.AddComponent<StaffInfoCard>();
        card.StaffSlotContainer = cardObject.transform;
        Boot.Set(canvas, "_staffCard", card);
        Boot.Set(canvas, "_currencySprite", new Sprite[2]);
        var stats = Enum.GetValues(typeof(TrainingItemTypes)).Cast<TrainingItemTypes>().Where(t => t != TrainingItemTypes.Max).ToList();
        foreach (var list in new[] { "_trainingStatLevelLabel", "_trainingStatLevelValueLabel", "_trainingRequiredPointsList", "_trainingRequiredCurrencyList", "_trainingCurrentBoostList", "_trainingNextBoostList" })
        {
            Boot.Set(canvas, list, stats.Select(s => Add<Text>(canvas.gameObject, list + s)).ToList());
        }
        Boot.Set(canvas, "_trainingRequiredCurrencyImageList", stats.Select(s => Add<Image>(canvas.gameObject, "Currency" + s)).ToList());
        Boot.Set(canvas, "_getMoreCashButtonIconList", stats.Select(s => Add<Image>(canvas.gameObject, "CashIcon" + s)).ToList());
        Boot.Set(canvas, "_trainingButtonList", stats.Select(s => Add<Button>(canvas.gameObject, "Train" + s)).ToList());
        Boot.Set(canvas, "_getMoreCardsButtonList", stats.Select(s => Add<Button>(canvas.gameObject, "MoreCards" + s)).ToList());
        Boot.Set(canvas, "_getMoreCashButtonList", stats.Select(s => Add<Button>(canvas.gameObject, "MoreCash" + s)).ToList());
        foreach (var list in new[] { "_trainingMaxButtonList", "_trainingEventParticles", "_trainingEmptyLabel" })
        {
            Boot.Set(canvas, list, stats.Select(s => Child(canvas.gameObject, list + s)).ToList());
        }
        FillScene(root);
        root.SetActive(true);
    }
}
