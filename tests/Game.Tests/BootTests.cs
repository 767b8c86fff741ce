/*
 * Boots the game through Start's Boot on a temp save folder of this test's own, then checks what a
 * first and a second start leave: the hospital view, the saved rooms, the wallet and the
 * inventory. It also checks the retries while the asset server or the SDK is silent. Other tests
 * build the pop-up manager, the time manager or a singleton by hand and step the engine loop one
 * frame at a time. The last two tests read the shipped JSON configuration and the game's source,
 * and ask the localization source for each term key they name. The constructor and Dispose both
 * reset the engine loop and the SDK, so each test starts from empty static state, and the Engine
 * collection keeps xUnit from running these tests in parallel with others in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using SelriNex.Unity;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;

// The boot of the game through the start's objects, and the rules it rests on.
[Collection("Engine")]
public class BootTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own save folder; the
    /// second-run tests reuse it within one test.
    /// </summary>
    readonly string _temp = Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// CallerFilePath is filled in at compile time with this source file's path, and two levels up
    /// from tests/Game.Tests is the repository root. This only works while the sources sit at the
    /// path they were compiled from.
    /// </summary>
    static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    public BootTests()
    {
        EngineLoop.Reset();
        Game.Tests.SdkTests.ResetSdk();
        Directory.CreateDirectory(_temp);
        // Sets the folders for the tests that never construct a Boot: the pop-up, time and
        // singleton tests.
        EngineLoop.SetFolders(Path.Combine(RepoRoot(), "MissionEvent"), _temp, Path.Combine(RepoRoot(), "MissionEvent", "Resources"));
    }

    public void Dispose()
    {
        // Removing a handler that was never added does nothing. The pop-up and time tests add this
        // handler to the static event and rely on this line to remove it, so that later tests
        // don't build pop-up scenes.
        SceneManager.sceneLoaded -= BuildPopUpScenes;
        // Undoes the time test's NotReachable, which would otherwise carry into the next test.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineLoop.Reset();
        Game.Tests.SdkTests.ResetSdk();
        // A folder still locked by a file is left behind rather than failing the test.
        try { Directory.Delete(_temp, true); } catch (IOException) { }
    }

    /// <summary>
    /// Stands in for the pop-up scene builders that a Boot would supply, for tests that run without
    /// one.
    /// </summary>
    static void BuildPopUpScenes(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "BaseSmallPopUp") Boot.BuildSmallPopUp<SmallPopUpController>(scene.name);
        if (scene.name == "BaseSmallPopUpNotClose") Boot.BuildSmallPopUp<SmallPopUpNotCloseController>(scene.name);
    }

    [Fact]
    public void Boot_FirstRun_LoadsData_CreatesProfile_AndOpensTheHospitalViewAfterIntroVideo_WithTheFirstAmbulance()
    {
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            // The run is bounded by a frame count; result.Message becomes the failure text of each
            // assertion that uses it.
            Boot.Result result = boot.Run(Boot.DefaultMaxFrames);

            Assert.True(result.HospitalViewOnScreen, result.Message);
            ProfileDepartmentData ambulance = ProfileManager.Instance.GetDepartmentData(0, 101);
            Assert.Equal(DepartmentType.AMBULANCE_DEPT, ambulance.Type);
            // Single throws unless the room lists exactly one staff ID and exactly one owned staff
            // member carries it.
            Assert.Equal("Paramedic_01", ProfileManager.Instance.LocalProfileData.StaffOwned.Single(s => s.StaffID == ambulance.StaffData.Single()).StaffTypeID);
            Assert.Equal(DepartmentType.AMBULANCE_DEPT, boot.HospitalView.GridLogic.DepartmentContainerList[DepartmentGridLogic.GetGridFromRoomNumber(101)].GetCurrentRoomType());
            // The rank badge and the room's efficiency slots have their placeholder art.
            Assert.DoesNotContain(boot.Log, line => line.Contains("Missing asset") || line.Contains("Efficiency icon"));
            Assert.True(InitializationManager.Instance.IsInitializationReady);
            Assert.True(DataManager.Instance.IsDataReady);
            Assert.True(DataManager.Instance.RoomsTypeDataMap.ContainsKey(DepartmentType.AMBULANCE_DEPT));
            Assert.True(ProfileManager.Instance.IsInitialized);
            Assert.Single(ProfileManager.Instance.LocalProfileData.HospitalWingsOwned);
            // Load requests that are not strings are kept, and strings containing "PopUp" are
            // dropped, so pop-up loads in between don't break the order. For example, [singleton,
            // "BaseSmallPopUp", "IntroVideo", hospital] becomes [singleton, "IntroVideo",
            // hospital].
            Assert.Equal(new object[] { SceneController.c_singletonSceneName, "IntroVideo", Boot.HospitalSceneName },
                SceneManager.LoadRequests.Where(r => !(r is string name) || !name.Contains("PopUp")).ToArray());
            Assert.Empty(EngineLoop.Errors);
        }
    }

    // An intro video that fails to load goes on to the hospital, as its end does.
    [Fact]
    public void Boot_FirstRun_GoesOnToTheHospital_WhenTheIntroVideoFailsToLoad()
    {
        // Lays out a game root under temp whose AssetBundles and Resources link to the
        // repository's folders; StreamingAssets is the only folder created empty.
        string game = Path.Combine(_temp, "root", "MissionEvent");
        Directory.CreateDirectory(Path.Combine(game, "StreamingAssets"));
        foreach (string folder in new[] { "AssetBundles", "Resources" })
            Directory.CreateSymbolicLink(Path.Combine(game, folder), Path.Combine(RepoRoot(), "MissionEvent", folder));
        // The save folder also lives under temp, apart from the game root.
        using (var boot = new Boot(Path.Combine(_temp, "root"), Path.Combine(_temp, "save")))
        {
            Boot.Result result = boot.Run(Boot.DefaultMaxFrames);

            Assert.True(result.HospitalViewOnScreen, result.Message);
            Assert.Contains(boot.Log, line => line.Contains("On error in media play"));
        }
    }

    [Fact]
    public void Boot_SecondRun_LoadsTheSavedHospital_WithTheAmbulanceInItsRoom()
    {
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            Assert.True(boot.Run(Boot.DefaultMaxFrames).HospitalViewOnScreen);
        }
        // Clears the engine's state between the two starts but leaves _temp, so the second boot
        // reads the save that the first one wrote.
        EngineLoop.Reset();
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            Boot.Result result = boot.Run(Boot.DefaultMaxFrames);

            Assert.True(result.HospitalViewOnScreen, result.Message);
            DepartmentContainerLogic firstRoom = boot.HospitalView.GridLogic.DepartmentContainerList[DepartmentGridLogic.GetGridFromRoomNumber(101)];
            Assert.Equal(DepartmentType.AMBULANCE_DEPT, firstRoom.GetCurrentRoomType());
            Assert.Equal(DepartmentType.COVERED, boot.HospitalView.GridLogic.DepartmentContainerList[0].GetCurrentRoomType());
            // Written as "IntroVideo".Equals(r) so that requests which are not strings compare
            // false instead of failing a cast.
            Assert.DoesNotContain(SceneManager.LoadRequests, r => "IntroVideo".Equals(r));
        }
    }

    // The wallet and the inventory are the maker's SDK's: a second start on the same save shows the
    // currencies, the cards and the research resources that the first one left.
    [Fact]
    public void Boot_SecondRun_ShowsTheWalletAndInventoryTheFirstLeft()
    {
        string bloodbag = SlotManager.researchItemId(ResearchResourceType.Bloodbag);
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            Assert.True(boot.Run(Boot.DefaultMaxFrames).HospitalViewOnScreen);
            // The second run expects 1350 soft and 15 hard currency, so the saved wallet held 1000
            // and 20 before these changes.
            SlotManager.Instance.giveCurrency(350, CurrencyTypes.SoftCurrency, PlayerDataUpdateReasons.EventReward, Constants.SLOT_EVENT_SCREEN);
            SlotManager.Instance.removeCurrency(5, CurrencyTypes.HardCurrency, PlayerDataUpdateReasons.ItemBought, Constants.SLOT_STORE);
            SlotManager.Instance.changeInventory(TrainingItemTypes.Skill.ToString(), 3, PlayerDataUpdateReasons.Gift, Constants.SLOT_REWARD);
            SlotManager.Instance.changeInventory(bloodbag, 2, PlayerDataUpdateReasons.Gift, Constants.SLOT_REWARD);
        }
        EngineLoop.Reset();
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            Boot.Result result = boot.Run(Boot.DefaultMaxFrames);

            Assert.True(result.HospitalViewOnScreen, result.Message);
            Assert.Equal(1350, SlotManager.Instance.getCurrencyAmount(CurrencyTypes.SoftCurrency));
            Assert.Equal(15, SlotManager.Instance.getCurrencyAmount(CurrencyTypes.HardCurrency));
            Assert.Equal(3, SlotManager.Instance.getItemAmount(TrainingItemTypes.Skill.ToString()));
            Assert.Equal(2, SlotManager.Instance.getItemAmount(bloodbag));
            // The first start's paramedic is in the inventory too.
            Assert.DoesNotContain(boot.Log, line => line.Contains("Data mismatch"));
        }
    }

    [Fact]
    public void Boot_RetriesTheVersionFileWhileTheAssetServerIsDown_AndGoesOnWhenItAnswers()
    {
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            // The test builds the intro scene and drives the frames itself instead of calling Run,
            // so it can switch the server while the boot is in progress.
            boot.AssetServer.Answering = false;
            boot.BuildIntroScene();
            // A function rather than a number, so that each check recounts the log lines.
            Func<int> failures = () => boot.Log.Count(line => line.Contains("AB versioning file cannot be retrieved!"));

            // Waits up to 900 frames for three failed fetches; the last log line explains a
            // timeout.
            Assert.True(boot.RunUntil(() => failures() >= 3, 30 * 30), "no retries: " + boot.Log.LastOrDefault());
            Assert.False(boot.HospitalViewAsked);
            // While the retries go on, the not-closable pop-up is the one on screen.
            Assert.IsType<SmallPopUpNotCloseController>(PopUpManager.Instance.CurrentPopUpController);

            boot.AssetServer.Answering = true;
            Assert.True(boot.RunUntil(() => boot.HospitalViewAsked, Boot.DefaultMaxFrames), boot.Log.LastOrDefault());
            Assert.True(DataManager.Instance.IsDataReady);
        }
    }

    [Fact]
    public void Boot_ShowsTheRetryingOverlayWhileTheSdkIsSilent_AndHidesItWhenTheSdkAnswers()
    {
        using (var boot = new Boot(RepoRoot(), _temp))
        {
            boot.BuildIntroScene();
            // Disabling the SDK component keeps it from answering.
            Spil.Instance.enabled = false;

            // InitializationManager may not exist yet in the first frames, so the check tests for
            // null first.
            Assert.True(boot.RunUntil(() => InitializationManager.Instance != null && InitializationManager.Instance.SmallRetryConnectionCounter >= 2, 30 * 20));
            // The overlay is kept in a variable so that it can still be checked after it hides.
            GameObject overlay = GameObject.Find("RetryingConnectionContainer");
            Assert.True(overlay.activeSelf);

            Spil.Instance.enabled = true;
            Assert.True(boot.RunUntil(() => boot.HospitalViewAsked, Boot.DefaultMaxFrames), boot.Log.LastOrDefault());
            Assert.Empty(EngineLoop.Errors);
            Assert.False(overlay.activeSelf);
        }
    }

    [Fact]
    public void PopUpManager_OpensOneAtATime_QueuesTheRest_AndTheBackButtonKeepsANotClosablePopUp()
    {
        SceneManager.sceneLoaded += BuildPopUpScenes;
        var popUps = new GameObject("PopUps").AddComponent<PopUpManager>();
        int accepted = 0;
        // Both pop-ups are asked for before any frame runs; the not-closable one opens and the
        // other one waits in the queue.
        popUps.ShowPopUp(new SmallPopUpNotCloseModel());
        popUps.ShowPopUp(new SmallPopUpModel { onAcceptAction = () => accepted++ });
        EngineLoop.Step();

        Assert.IsType<SmallPopUpNotCloseController>(popUps.CurrentPopUpController);
        // The true argument, which per the test name stands for the back button, leaves the
        // not-closable pop-up in place.
        popUps.CloseCurrentPopUp(true);
        Assert.IsType<SmallPopUpNotCloseController>(popUps.CurrentPopUpController);

        // While the next one loads, neither answer names a pop-up.
        popUps.CloseCurrentPopUp();
        Assert.False(popUps.IsAnyActivePopUp());
        Assert.Null(popUps.CurrentPopUpController);
        // The queued pop-up's scene loads in this step, and only then does it become the current
        // controller.
        EngineLoop.Step();
        Assert.IsType<SmallPopUpController>(popUps.CurrentPopUpController);

        // Accepting runs the callback once and closes the last pop-up, which leaves the queue
        // empty.
        popUps.CurrentPopUpController.OnAcceptButton();
        Assert.Equal(1, accepted);
        Assert.False(popUps.IsAnyActivePopUp());
        Assert.Null(popUps.CurrentPopUpController);
    }

    [Fact]
    public void TimeManager_MovesOnFromServerTime_AndAsksToRetryWhileOffline()
    {
        SceneManager.sceneLoaded += BuildPopUpScenes;
        new GameObject("SDK").AddComponent<Spil>();
        var managers = new GameObject("Managers");
        var time = managers.AddComponent<TimeManager>();
        var web = managers.AddComponent<WebRequestManager>();
        var popUps = managers.AddComponent<PopUpManager>();

        var serverTime = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
        time.setTimeFromServer(serverTime);
        // 30 frames are expected to advance the clock by one second from the server time, give or
        // take 50 ms.
        EngineLoop.Run(30);
        Assert.Equal(serverTime.AddSeconds(1), time.CurrentTime, TimeSpan.FromMilliseconds(50));

        int shown = 0;
        time.onConnectionErrorMessageShown += () => shown++;
        Application.internetReachability = NetworkReachability.NotReachable;
        time.startUpdate();
        // Waits up to 3900 frames for the connection error to be shown.
        Assert.True(EngineLoop.RunUntil(() => shown > 0, 30 * 130));
        // One more frame lets the error pop-up's scene load.
        EngineLoop.Step();
        Assert.IsType<SmallPopUpNotCloseController>(popUps.CurrentPopUpController);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        popUps.CurrentPopUpController.OnAcceptButton();
        // The retry after reachability returns should bring the server back within 30 frames.
        Assert.True(EngineLoop.RunUntil(() => !web.ServerIsOffline, 30));
        Assert.False(popUps.IsAnyActivePopUp());
        Assert.Equal(1, shown);
        // After the retry the clock is near the real UTC time, within a minute, and no longer the
        // fixed server time.
        Assert.Equal(DateTime.UtcNow, time.CurrentTime, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void Singleton_InstanceIsNullWhileNoneExists_AndASecondOneIsDestroyed()
    {
        // Compared with ==, so that the engine object's own equality decides whether it counts as
        // null, which a plain reference check would not.
        Assert.True(PopUpManager.Instance == null);

        var first = new GameObject("First").AddComponent<PopUpManager>();
        var second = new GameObject("Second").AddComponent<PopUpManager>();
        // One frame lets the second manager see the first one and destroy itself.
        EngineLoop.Step();
        Assert.Same(first, PopUpManager.Instance);
        Assert.True(second == null);

        // DestroyImmediate needs no frame, so Instance must read as null right away.
        UnityEngine.Object.DestroyImmediate(first.gameObject);
        Assert.True(PopUpManager.Instance == null);
    }

    // Rule: each term key the shipped configuration names has a text in the language source; a
    // season names its episodes' keys by a base and their numbers. Paths to art are no terms.
    [Fact]
    public void ShippedData_NamesOnlyTermsTheLanguageSourceHolds()
    {
        var keys = Directory.GetFiles(Path.Combine(RepoRoot(), "MissionEvent", "AssetBundles", "basicconfiguration"), "*.json")
            .SelectMany(file => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)).Descendants().OfType<Newtonsoft.Json.Linq.JProperty>())
            .Where(field => field.Value.Type == Newtonsoft.Json.Linq.JTokenType.String && Regex.IsMatch((string)field.Value, @"^[A-Z][A-Za-z]+(/\w+)+$")
                && !Regex.IsMatch(field.Name, "path|icon|image|asset|banner|background"))
            .SelectMany(field => field.Name != "episodetitlelocbase" ? new[] { (string)field.Value }
                : Enumerable.Range((int)field.Parent["minimumepisodenumber"], (int)field.Parent["maximumepisodenumber"] - (int)field.Parent["minimumepisodenumber"] + 1).Select(n => (string)field.Value + n.ToString("00")));
        // A key counts as missing when Get gives back the key itself; Distinct reports each
        // missing key once.
        Assert.Empty(keys.Where(key => I2.Loc.ScriptLocalization.Get(key) == key).Distinct());
    }

    // Rule: each "Category/Key" literal the game's code names, of a category the language source
    // uses, is a term. Not terms: the narrative backgrounds are art paths, the event rooms' labels are
    // the localization SDK's strings; nothing creates the social and video download managers.
    [Fact]
    public void Code_NamesOnlyTermsTheLanguageSourceHolds()
    {
        var source = Path.Combine(RepoRoot(), "MissionEvent");
        // The categories are the first path segment of each term name in the language source.
        var categories = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(source, "Resources", "I2Languages.json")))["terms"]
            .Children<Newtonsoft.Json.Linq.JProperty>().Select(term => term.Name.Split('/')[0]).ToHashSet();
        // These files are skipped by file name, in whichever folder under src they sit.
        var notTerms = new[] { "MissionNarrrativeSceneController.cs", "EventDepartmentLogic.cs", "FacebookManager.cs", "VideoDownloadManager.cs" };
        // Group 2 is the category. The last segment must end in a letter or digit, so "Missions/"
        // and "Missions/Key_" don't match. A literal such as "Art/Bed" is ignored when no term
        // starts with "Art".
        var keys = Directory.GetFiles(Path.Combine(source, "src"), "*.cs", SearchOption.AllDirectories)
            .Where(file => !notTerms.Contains(Path.GetFileName(file)))
            .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"""(([A-Z][A-Za-z]+)(/\w*[A-Za-z0-9])+)""").Where(m => categories.Contains(m.Groups[2].Value)))
            .Select(m => m.Groups[1].Value);
        // Same rule as the data test: a literal counts as missing when Get returns it unchanged.
        Assert.Empty(keys.Where(key => I2.Loc.ScriptLocalization.Get(key) == key).Distinct());
    }
}
