/*
 * Drives the Zallezo localization SDK through whole jobs: start-up from shipped data, formatting
 * and plurals, server updates, auto-translated labels, screenshots, draft mode and the editor-only
 * tools. Every start goes through Restart, which resets the engine loop and the SDK's static state
 * before pointing the engine at a per-test temp folder, and AddZallezo then builds the component
 * inactive so Awake sees its fields. Network jobs talk over loopback HTTP to a StringServer held
 * in the server field, and the tests step frames with Pump or EngineLoop.Step until a callback or
 * a condition fires. Warnings logged while a test runs are gathered through OnLog into a list that
 * assertions read. Dispose undoes the subscription, the server, the SDK state and the engine
 * folders, then deletes the temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using BranoVex.Unity;
using Newtonsoft.Json.Linq;
using StringServerStandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    // The localization SDK's jobs, driven through Zallezo on the engine stand-in.
    [Collection("Engine")]
    public class SdkTests : IDisposable
    {
        /// <summary>
        /// Handed to every StringServer this class starts, next to the app id "hospital".
        /// </summary>
        const string Secret = "hospital-local-secret";
        /// <summary>
        /// The shipped data gives this key "New cases in" in en and "Neue Fälle in" in de, while
        /// ServerStrings gives it other values, so a changed label text shows whether an update
        /// landed.
        /// </summary>
        const string CasesKey = "Event/General/New_Cases_In";
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, and Dispose
        /// deletes it; the Assets folder and every persistent folder live under it.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written only inside a lock in OnLog; tests clear it just before the call whose warning
        /// they check.
        /// </summary>
        readonly List<string> warnings = new List<string>();
        /// <summary>
        /// Stays null unless AddHospitalZallezo ran, which is why Dispose uses the null-conditional
        /// call.
        /// </summary>
        StringServer server;

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so
        /// tests/Game.Tests/SdkTests.cs gives tests/Game.Tests, and two levels up from there is the
        /// repository root.
        /// </summary>
        static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        public SdkTests()
        {
            Restart("persistent");
        }

        public void Dispose()
        {
            // Unsubscribed first, so warnings logged while the engine and SDK are torn down, or by
            // later tests, no longer reach this instance's list.
            Application.logMessageReceived -= OnLog;
            server?.Dispose();
            // The engine is reset before the SDK fields are cleared, the same order Restart uses.
            EngineLoop.Reset();
            ResetSdk();
            // back to the stand-in's own folders for the tests that follow
            EngineLoop.SetFolders(Path.Combine(RepoRoot(), "MissionEvent"), Path.Combine(Path.GetTempPath(), "MissionEvent", "persistent"),
                Path.Combine(RepoRoot(), "MissionEvent", "Resources"));
            // An IOException, for example a file still held open, leaves the folder in place
            // instead of failing a test that has already passed.
            try { Directory.Delete(temp, true); } catch (IOException) { }
        }

        void OnLog(string text, string stack, LogType type)
        {
            // Only warnings are kept; Log and Error messages are dropped.
            if (type == LogType.Warning) lock (warnings) warnings.Add(text);
        }

        // A fresh engine and SDK (as a new app start), with the shipped Resources or a test's own folder.
        void Restart(string persistent, string resources = null)
        {
            // The engine and SDK are reset before the folders are set, so the next Awake
            // initializes from scratch against the new folders instead of reusing an instance from
            // the previous start.
            EngineLoop.Reset();
            ResetSdk();
            // Passing a persistent name that was already used keeps that folder's stores, as the
            // update test does to prove the store outlives a restart; passing a new name gives an
            // empty persistent folder.
            EngineLoop.SetFolders(Path.Combine(temp, "Assets"), Path.Combine(temp, persistent),
                resources ?? Path.Combine(RepoRoot(), "MissionEvent", "Resources"));
            Application.logMessageReceived += OnLog;
        }

        /// <summary>
        /// Clears the SDK's private static singletons and its queue of pending actions. Without
        /// this, the next AddZallezo would find the old instance already set and skip its own
        /// initialization. It is internal static so that other test classes can call it between
        /// boots.
        /// </summary>
        internal static void ResetSdk()
        {
            // The fields are private statics, so GetField needs NonPublic and Static; a renamed
            // field makes GetField return null and the SetValue call throw.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(Zallezo).Assembly.GetType("BranoVex.ALInternal").GetField("instance", flags).SetValue(null, null);
            typeof(Zallezo).GetField("_instance", flags).SetValue(null, null);
            ((IList)typeof(Zallezo).GetField("queuedActions", flags).GetValue(null)).Clear();
        }

        // The Zallezo object a scene would hold: fields set while inactive, then Awake initializes and starts the first update.
        static Zallezo AddZallezo(bool memoryDb, Action<Zallezo> setup, params (string name, string value)[] settings)
        {
            var go = new GameObject("Zallezo");
            // The object is deactivated before the component is added, so Awake waits until
            // UseMemoryDB, Settings and the setup callback have been applied.
            go.SetActive(false);
            var z = go.AddComponent<Zallezo>();
            z.UseMemoryDB = memoryDb;
            // Each (name, value) tuple becomes one ALSetting, in the order given;
            // ZallezoSettingsFile names the shipped data under Resources.
            z.Settings = settings.Select(s => new Zallezo.ALSetting { name = s.name, value = s.value }).ToArray();
            setup?.Invoke(z);
            // Activation runs Awake, which initializes the SDK and starts the first update when a
            // server URL is set.
            go.SetActive(true);
            return z;
        }

        Zallezo AddHospitalZallezo(Action<Zallezo> setup = null)
        {
            // The server object is kept in the field, so Dispose can release it and tests can
            // change its entries or its failure behaviour later.
            server = new StringServer("hospital", Secret, ServerStrings);
            // The draft mode key given here in lower case is what the draft mode test later enters
            // as "AB12" and has accepted.
            return AddZallezo(false, setup, ("ZallezoSettingsFile", "hospital.zallezo"), ("ZallezoServerUrl", server.Url), ("ZallezoDraftModeKey", "ab12"));
        }

        /// <summary>
        /// Strings per language, then group "main", each group with a version and its entries; en
        /// carries version 2 and one extra key, and de carries version 1.
        /// </summary>
        const string ServerStrings = @"{
            ""en"": { ""main"": { ""version"": 2, ""entries"": {
                ""Event/General/New_Cases_In"": { ""value"": ""Cases arriving in"" },
                ""Event/General/Extra"": { ""value"": ""Extra"" } } } },
            ""de"": { ""main"": { ""version"": 1, ""entries"": {
                ""Event/General/New_Cases_In"": { ""value"": ""Neue Fälle in"" } } } } }";

        // Steps frames until done, letting real HTTP on loopback finish.
        static bool Pump(Func<bool> done, int ms = 15000)
        {
            // The deadline is measured in wall-clock time, not frames, because the HTTP replies
            // arrive on their own schedule.
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                EngineLoop.Step();
                // The short sleep gives the loopback request time to progress between frames
                // without slowing the loop much.
                Thread.Sleep(2);
            }
            // Checks done once more after the loop, so a condition that becomes true on the last
            // frame still counts; false means the deadline passed first.
            return done();
        }

        // The SDK's requests go through Zallezo.ExecuteUnityWWWRequest with the given timeout instead of the SDK's own.
        static void ShortenRequestTimeout(int ms)
        {
            // Builds a lambda with HttpRequestDelegate's own parameters and forwards each of them
            // to ExecuteUnityWWWRequest, except the fifth, which is replaced by the constant ms.
            // With ms = 200, every request the SDK sends afterwards gets 200 in that position.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            Type http = typeof(Zallezo).Assembly.GetType("BranoVex.HttpRequestDelegate");
            var args = http.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var send = Expression.Call(typeof(Zallezo).GetMethod("ExecuteUnityWWWRequest", flags), args[0], args[1], args[2], args[3], Expression.Constant(ms), args[5]);
            // Reads the live ALInternal instance, so this works only after the SDK has
            // initialized; a later ResetSdk drops the override along with the instance.
            object core = typeof(Zallezo).Assembly.GetType("BranoVex.ALInternal").GetField("instance", flags).GetValue(null);
            object config = core.GetType().GetField("config", flags).GetValue(core);
            // SetDelegate is generic over the delegate type, hence MakeGenericMethod with the
            // HttpRequestDelegate type found by reflection.
            config.GetType().GetMethod("SetDelegate").MakeGenericMethod(http).Invoke(config, new object[] { Expression.Lambda(http, send, args).Compile() });
        }

        static GameObject Label(string id, string text, Transform parent = null, bool mesh = false)
        {
            // A null id still gives the object the name "Label"; the RectTransform lets the
            // screenshot test place the label on a canvas.
            var go = new GameObject(id ?? "Label", typeof(RectTransform));
            // Inactive while the text and AutoTranslate are added, so AutoTranslate finds both the
            // text component and its Zallezo_ID when it activates.
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (mesh) go.AddComponent<TextMesh>().text = text;
            else go.AddComponent<Text>().text = text;
            go.AddComponent<AutoTranslate>().Zallezo_ID = id;
            go.SetActive(true);
            return go;
        }

        [Fact]
        public void StartUp_LaysOutShippedStrings_AsSqlitePerLanguage_OrInMemory()
        {
            // Uses only shipped data, because there is no server URL; with UseMemoryDB false the
            // start writes one sqlite file per language.
            AddZallezo(false, null, ("ZallezoSettingsFile", "hospital.zallezo"));
            // Awake has already initialized the SDK at this point, and the call still reports
            // true.
            Assert.True(Zallezo.AddZallezoInstance());
            Assert.True(Zallezo.Initialized);
            string sqliteDir = Path.Combine(temp, "persistent", "Zallezo", "hospital");
            Assert.True(File.Exists(Path.Combine(sqliteDir, "en.sqlite")));
            Assert.True(File.Exists(Path.Combine(sqliteDir, "de.sqlite")));
            // The expected order is de before en.
            Assert.Equal(new[] { "de", "en" }, Zallezo.AvailableLanguages);
            Assert.True(Zallezo.SetLanguage("de"));
            Assert.Equal("Neue Fälle in", Zallezo.GetString(CasesKey, "New cases in"));

            // A fresh persistent folder keeps the memory-DB start from seeing the sqlite files the
            // first start wrote.
            Restart("persistent-mem");
            AddZallezo(true, null, ("ZallezoSettingsFile", "hospital.zallezo"));
            Assert.True(Zallezo.Initialized);
            // In memory mode the start writes a per-language .zallezo file instead of .sqlite.
            Assert.True(File.Exists(Path.Combine(temp, "persistent-mem", "Zallezo", "hospital", "de.zallezo")));
            Assert.True(Zallezo.SetLanguage("de"));
            Assert.Equal("Bau läuft", Zallezo.GetString("DepartmentMenus/Building_Progress_Title", "Building in progress"));

            // settings naming no shipped data: the SDK stays uninitialized and answers the defaults
            Restart("persistent-missing");
            // The settings name a file that is missing from Resources, so Initialized stays false,
            // GetString returns the formatted default, and SetLanguage is refused.
            AddZallezo(false, null, ("ZallezoSettingsFile", "missing.zallezo"));
            Assert.False(Zallezo.Initialized);
            Assert.Equal("New cases in", Zallezo.GetString(CasesKey, "New cases in"));
            Assert.False(Zallezo.SetLanguage("de"));
        }

        [Fact]
        public void Strings_FormatPluralsAndLanguages()
        {
            string resources = Path.Combine(temp, "Resources");
            Directory.CreateDirectory(resources);
            // The settings name "test.zallezo" finds this file by its name with the .bytes
            // extension; keys with a [one], [few], [many] or [other] suffix are the plural forms
            // of "patients".
            File.WriteAllText(Path.Combine(resources, "test.zallezo.bytes"), @"{
                ""app"": { ""_id"": ""test"", ""apiSecret"": ""s"", ""baseLanguage"": ""en"", ""__v"": 1 },
                ""languages"": {
                  ""en"": { ""entries"": {
                    ""greeting"": { ""value"": ""Hello {0}"" },
                    ""doctor"": { ""value"": ""Dr. %{name}"" },
                    ""patients[one]"": { ""value"": ""{0} patient"" },
                    ""patients[other]"": { ""value"": ""{0} patients"" } } },
                  ""ru"": { ""entries"": {
                    ""patients[one]"": { ""value"": ""{0} пациент"" },
                    ""patients[few]"": { ""value"": ""{0} пациента"" },
                    ""patients[many]"": { ""value"": ""{0} пациентов"" } } } } }");
            Restart("persistent", resources);
            AddZallezo(false, null, ("ZallezoSettingsFile", "test.zallezo"));

            Assert.True(Zallezo.SetLanguage("en"));
            // The found value "Hello {0}" is formatted with the argument, not the default "Hi
            // {0}".
            Assert.Equal("Hello Ann", Zallezo.GetString("greeting", "Hi {0}", "Ann"));
            // A dictionary argument fills %{name} placeholders by key.
            Assert.Equal("Dr. Who", Zallezo.GetString("doctor", "Doctor", new Dictionary<string, string> { ["name"] = "Who" }));
            // GetQuantityString takes the count that picks the plural form, then the format
            // arguments; here 1 picks [one] and 7 picks [other].
            Assert.Equal("1 patient", Zallezo.GetQuantityString("patients", "{0} patients", 1, 1));
            Assert.Equal("7 patients", Zallezo.GetQuantityString("patients", "{0} patients", 7, 7));
            // For a missing key the default itself is formatted, so "Fallback {0}" with 3 gives
            // "Fallback 3".
            Assert.Equal("Fallback 3", Zallezo.GetString("unknown", "Fallback {0}", 3));

            // "ru-RU" is accepted and served from the ru entries.
            Assert.True(Zallezo.SetLanguage("ru-RU"));
            // Under Russian plural rules 21 ends in 1 and falls in "one", 3 falls in "few", and 11
            // falls in "many", since the teens are excluded from "one".
            Assert.Equal("21 пациент", Zallezo.GetQuantityString("patients", "{0} patients", 21, 21));
            Assert.Equal("3 пациента", Zallezo.GetQuantityString("patients", "{0} patients", 3, 3));
            Assert.Equal("11 пациентов", Zallezo.GetQuantityString("patients", "{0} patients", 11, 11));
            // The request languages are the current language followed by the base language.
            Assert.Equal(new List<string> { "ru", "en" }, Zallezo.DefaultRequestLanguages);
            Assert.Equal(new[] { "en", "ru" }, Zallezo.AvailableLanguages);

            // an unknown language is refused and the current one stays
            Assert.False(Zallezo.SetLanguage("xx"));
            // After the refusal ru is still current: 5 takes the [many] form.
            Assert.Equal("5 пациентов", Zallezo.GetQuantityString("patients", "{0} patients", 5, 5));

            // an empty default is answered as given, with a warning
            warnings.Clear();
            // An empty default comes back as the empty string, with a warning naming the id.
            Assert.Equal("", Zallezo.GetString("unknown", ""));
            Assert.Contains(warnings, w => w.Contains("valid default value for id unknown"));
        }

        [Fact]
        public void Update_FetchesNewStringsFromServer_RefreshesLabels_AndReportsFailure()
        {
            bool? first = null;
            AddHospitalZallezo(z =>
            {
                // Set inside setup, before activation, because Awake starts the first update and
                // reports to this event.
                z.firstUpdateCallbackEvent = new Zallezo.UpdateFinishedEvent();
                z.firstUpdateCallbackEvent.AddListener(ok => first = ok);
            });
            Assert.True(Zallezo.SetLanguage("en"));
            var label = Label(CasesKey, "?");
            // Before any update the label shows the shipped en value.
            Assert.Equal("New cases in", label.GetComponent<Text>().text);

            // the first update starts on Awake
            Assert.True(Pump(() => first.HasValue));
            Assert.True(first.Value);
            Assert.True(Zallezo.WasUpdatedOnce);
            Assert.True(Zallezo.LastUpdateHadNewStrings);
            Assert.Equal("Cases arriving in", label.GetComponent<Text>().text);
            // A key that exists only on the server is readable after the update.
            Assert.Equal("Extra", Zallezo.GetString("Event/General/Extra", "x"));

            // nothing newer on the server
            bool? second = null;
            Zallezo.Update(ok => second = ok);
            Assert.True(Pump(() => second.HasValue));
            Assert.True(second.Value);
            // Versions on the server are unchanged, so the update succeeds but brings nothing new.
            Assert.False(Zallezo.LastUpdateHadNewStrings);

            // one group of one language
            server.SetEntry("de", "events", CasesKey, "Fälle kommen in");
            bool? third = null;
            // Restricts the update to the "events" group of de only.
            Zallezo.Update(new List<string> { "events" }, new List<string> { "de" }, ok => third = ok);
            Assert.True(Pump(() => third.HasValue));
            Assert.True(third.Value);
            Assert.True(Zallezo.LastUpdateHadNewStrings);
            Assert.True(Zallezo.SetLanguage("de"));
            // The label refreshed on SetLanguage and shows the updated de text.
            Assert.Equal("Fälle kommen in", label.GetComponent<Text>().text);

            // a failing server answer is reported
            server.FailWithStatus = 500;
            server.SetEntry("de", "events", CasesKey, "never");
            bool? failed = null;
            Zallezo.Update(ok => failed = ok);
            Assert.True(Pump(() => failed.HasValue));
            Assert.False(failed.Value);
            Assert.False(Zallezo.LastUpdateHadNewStrings);
            Assert.True(Zallezo.WasUpdatedOnce);
            // The last good value survives the failed update.
            Assert.Equal("Fälle kommen in", Zallezo.GetString(CasesKey, "x"));

            // a server that takes the request and never answers: the request times out and is reported as failed
            server.FailWithStatus = 0;
            server.HoldRequestsOpen = true;
            // Must run while the SDK is initialized; 200 ms is far below the 5000 ms Pump bound,
            // so the timeout fires well before the wait ends.
            ShortenRequestTimeout(200);
            bool? timedOut = null;
            Zallezo.Update(ok => timedOut = ok);
            Assert.True(Pump(() => timedOut.HasValue, 5000));
            Assert.False(timedOut.Value);
            Assert.Equal("Fälle kommen in", Zallezo.GetString(CasesKey, "x"));

            // the next start keeps the updated store instead of the shipped strings
            Restart("persistent");
            AddZallezo(false, null, ("ZallezoSettingsFile", "hospital.zallezo"));
            Assert.True(Zallezo.SetLanguage("de"));
            Assert.Equal("Fälle kommen in", Zallezo.GetString(CasesKey, "x"));
        }

        [Fact]
        public void AutoTranslate_TextAndTextMesh_FollowLanguage()
        {
            // Shipped data only; labels must follow SetLanguage with no server involved.
            AddZallezo(false, null, ("ZallezoSettingsFile", "hospital.zallezo"));
            Assert.True(Zallezo.SetLanguage("en"));
            var text = Label(CasesKey, "?");
            // The same AutoTranslate works on a TextMesh as on a UI Text.
            var mesh = Label("DepartmentMenus/Building_Progress_Title", "?", mesh: true);
            var unknown = Label("No/Such/Key", "kept");
            var noId = Label(null, "as is");
            Assert.Equal("New cases in", text.GetComponent<Text>().text);
            Assert.Equal("Building in progress", mesh.GetComponent<TextMesh>().text);

            Assert.True(Zallezo.SetLanguage("de"));
            Assert.Equal("Neue Fälle in", text.GetComponent<Text>().text);
            Assert.Equal("Bau läuft", mesh.GetComponent<TextMesh>().text);
            // An id missing from the data leaves the label's own text, and a null id is never
            // looked up.
            Assert.Equal("kept", unknown.GetComponent<Text>().text);
            Assert.Equal("as is", noId.GetComponent<Text>().text);
        }

        [Fact]
        public void Screenshot_UploadsImageAndStringPositions_MenuOnlyInDraftMode()
        {
            int pre = 0, post = 0;
            AddHospitalZallezo(z =>
            {
                z.preScreenshotEvent = new UnityEngine.Events.UnityEvent();
                z.preScreenshotEvent.AddListener(() => pre++);
                z.postScreenshotEvent = new UnityEngine.Events.UnityEvent();
                z.postScreenshotEvent.AddListener(() => post++);
            });
            // A 320 by 200 screen fixes the coordinates the upload reports.
            Screen.SetResolution(320, 200, true);
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var label = Label(CasesKey, "?", canvas.transform);
            var rt = label.GetComponent<Text>().rectTransform;
            rt.sizeDelta = new Vector2(100, 20);
            // With the default centred pivot the rect spans x 50 to 150 and y 140 to 160 from the
            // bottom of the screen.
            rt.position = new Vector3(100, 150, 0);

            bool? uploaded = null;
            // "Shown/Elsewhere" names a string shown on this screen without a label of its own; it
            // travels in the body's ids list.
            Zallezo.CaptureScreenshot("hud", new List<string> { "Shown/Elsewhere" }, ok => uploaded = ok);
            Assert.True(Pump(() => uploaded.HasValue));
            Assert.True(uploaded.Value);
            Assert.Equal(1, pre);
            Assert.Equal(1, post);
            var shot = Assert.Single(server.Screenshots);
            // The uploaded image starts with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, shot.Image.Take(4).ToArray());
            var body = JObject.Parse(shot.StringBody);
            Assert.Equal("hud", (string)body["screenTag"]);
            Assert.Equal("Shown/Elsewhere", (string)body["ids"][0]);
            var pos = (JObject)Assert.Single((JArray)body["strings"]);
            Assert.Equal(CasesKey, (string)pos["id"]);
            // x = 150 - 100 = 50 is the left edge; y = 200 - 160 = 40 measures the top edge from
            // the top of the 200-pixel screen.
            Assert.Equal(new[] { 50, 40, 100, 20 }, new[] { (int)pos["x"], (int)pos["y"], (int)pos["w"], (int)pos["h"] });

            // the server refuses a shot without a tag
            bool? untagged = null;
            // A null tag makes the server refuse the upload, and the callback gets false.
            Zallezo.CaptureScreenshot(null, null, ok => untagged = ok);
            Assert.True(Pump(() => untagged.HasValue));
            Assert.False(untagged.Value);

            // the screenshot menu is refused outside draft mode
            Assert.False(Zallezo.SetScreenshotMenuVisible(true));
        }

        // The objects the "DraftModeDialog" and "DraftMenu" prefabs hold, built as a scene would.
        static GameObject Node(string name, Transform parent, params Type[] components)
        {
            // Every node gets a RectTransform first, then the listed components, in order.
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Registers prefabs for the draft dialog and the draft menu. Their child names are the
        /// ones the draft mode flow looks up, so they must be kept as written. The roots stay
        /// inactive, so only instantiated copies run.
        /// </summary>
        static void RegisterDraftPrefabs()
        {
            var dialog = Node("DraftModeDialog", null, typeof(Canvas));
            dialog.SetActive(false);
            Node("ZallezoDraftTitle", dialog.transform, typeof(Text));
            Node("ZallezoDraftMessage", dialog.transform, typeof(Text));
            var input = Node("ZallezoDraftInput", dialog.transform, typeof(InputField));
            Node("ZallezoInputText", input.transform, typeof(Text));
            Node("ZallezoDraftOkButton", dialog.transform, typeof(Button));
            Resources.RegisterPrefab("DraftModeDialog", dialog);

            var menu = Node("DraftMenu", null, typeof(Canvas));
            menu.SetActive(false);
            var panel = Node("DraftMenuPanel", menu.transform);
            var dropdown = Node("DraftMenuTagDrodown", panel.transform, typeof(Dropdown));
            Node("TagDropDownLabel", dropdown.transform, typeof(Text));
            var button = Node("DraftMenuScreenButton", panel.transform, typeof(Button));
            Node("ScreenButtonText", button.transform, typeof(Text));
            Resources.RegisterPrefab("DraftMenu", menu);
        }

        /// <summary>
        /// Instantiated copies are named "&lt;root&gt;(Clone)", so the inactive registered
        /// originals are skipped. The c != null check drops destroyed objects, and a null result is
        /// how tests tell that a dialog or menu has closed.
        /// </summary>
        static T InClone<T>(string root, string name) where T : Component =>
            Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(c => c != null && c.transform.root.name == root + "(Clone)" && c.name == name);

        /// <summary>
        /// Fingers are spaced 50 apart on x, so ids 0 to 3 sit at x 100, 150, 200 and 250, all at
        /// the given y.
        /// </summary>
        static Touch Finger(int id, TouchPhase phase, float y) => new Touch { fingerId = id, phase = phase, position = new Vector2(100 + 50 * id, y) };

        [Fact]
        public void DraftMode_KeyDialog_OpensScreenshotMenu_ThatUploadsTaggedShot()
        {
            AddHospitalZallezo();
            server.ScreenTags.AddRange(new[] { "hud", "shop" });
            RegisterDraftPrefabs();
            // The screenshot menu is refused until draft mode is on.
            Assert.False(Zallezo.SetScreenshotMenuVisible(true));

            // four fingers held open the draft mode dialog
            bool began = false;
            Assert.Null(InClone<Text>("DraftModeDialog", "ZallezoDraftTitle"));
            var sw = Stopwatch.StartNew();
            while (InClone<Text>("DraftModeDialog", "ZallezoDraftTitle") == null && sw.ElapsedMilliseconds < 10000)
            {
                // The first frame reports Began and every later frame Stationary, which is a hold;
                // the loop gives up after 10 seconds.
                var phase = began ? TouchPhase.Stationary : TouchPhase.Began;
                began = true;
                Input.SetTouches(Enumerable.Range(0, 4).Select(i => Finger(i, phase, 500)).ToArray());
                EngineLoop.Step();
                Thread.Sleep(5);
            }
            // Lifting the fingers ends the gesture, so it cannot fire again while the dialog is
            // open.
            Input.SetTouches(Enumerable.Range(0, 4).Select(i => Finger(i, TouchPhase.Ended, 500)).ToArray());
            EngineLoop.Step();
            Assert.Equal("Enable Draft Mode", InClone<Text>("DraftModeDialog", "ZallezoDraftTitle").text);

            // a wrong key is refused, the right one turns draft mode on and closes the dialog
            var key = InClone<Text>("DraftModeDialog", "ZallezoInputText");
            var ok = InClone<Button>("DraftModeDialog", "ZallezoDraftOkButton");
            key.text = "zzzz";
            ok.onClick.Invoke();
            Assert.Equal("Wrong PIN, please try again.", InClone<Text>("DraftModeDialog", "ZallezoDraftMessage").text);
            // The key "ab12" from the settings is accepted when typed as "AB12".
            key.text = "AB12";
            ok.onClick.Invoke();
            // The dialog is removed only on the next frame.
            EngineLoop.Step();
            Assert.Null(InClone<Text>("DraftModeDialog", "ZallezoDraftTitle"));

            // the menu lists the server's screen tags and uploads a shot under the chosen one
            Assert.True(Zallezo.SetScreenshotMenuVisible(true));
            var dropdown = InClone<Dropdown>("DraftMenu", "DraftMenuTagDrodown");
            // The tag list arrives over HTTP, so frames are pumped until both server tags are
            // listed.
            Assert.True(Pump(() => dropdown.options.Count == 2));
            Assert.Equal("-Select Tag-", InClone<Text>("DraftMenu", "TagDropDownLabel").text);
            // The menu canvas sorting order is at least 1000.
            Assert.True(dropdown.transform.root.GetComponent<Canvas>().sortingOrder >= 1000);
            // Index 1 is "shop", because the tags were added as "hud" then "shop".
            dropdown.value = 1;
            InClone<Button>("DraftMenu", "DraftMenuScreenButton").onClick.Invoke();
            // The wait lasts until the shot is recorded and the menu root is active again.
            Assert.True(Pump(() => server.Screenshots.Count == 1 && dropdown.transform.root.gameObject.activeSelf));
            Assert.Equal("shop", (string)JObject.Parse(server.Screenshots[0].StringBody)["screenTag"]);

            // the activation keys close the menu, a two-finger swipe down opens it again
            Input.Press(KeyCode.Backspace); Input.Press(KeyCode.Return); Input.Press(KeyCode.LeftControl);
            // The three keys are held together for one frame, then released.
            EngineLoop.Step();
            Input.Release(KeyCode.Backspace); Input.Release(KeyCode.Return); Input.Release(KeyCode.LeftControl);
            EngineLoop.Step();
            Assert.Null(InClone<Dropdown>("DraftMenu", "DraftMenuTagDrodown"));
            // Two fingers move from y 600 down to 200 over three frames: began, moved, ended.
            Input.SetTouches(Finger(0, TouchPhase.Began, 600), Finger(1, TouchPhase.Began, 600));
            EngineLoop.Step();
            Input.SetTouches(Finger(0, TouchPhase.Moved, 200), Finger(1, TouchPhase.Moved, 200));
            EngineLoop.Step();
            Input.SetTouches(Finger(0, TouchPhase.Ended, 200), Finger(1, TouchPhase.Ended, 200));
            EngineLoop.Step();
            Assert.NotNull(InClone<Dropdown>("DraftMenu", "DraftMenuTagDrodown"));
        }

        [Fact]
        public void EditorTools_RefuseOutsideTheEditor()
        {
            // Shipped data only; the reads below work at runtime, unlike the editor tools after
            // them.
            AddZallezo(false, null, ("ZallezoSettingsFile", "hospital.zallezo"));
            Assert.Equal("Bau läuft", Zallezo.GetStringsForLanguage("de")["DepartmentMenus/Building_Progress_Title"]);
            // An unknown language gives an empty dictionary rather than null.
            Assert.Empty(Zallezo.GetStringsForLanguage("xx"));

            Assert.False(Zallezo.StoreMissingEntry("en", "New/Key", "New"));
            string assets = Path.Combine(temp, "Assets");
            Directory.CreateDirectory(assets);
            // The shipped data is copied into Assets, so the tools have input to act on if they
            // ran.
            File.Copy(Path.Combine(RepoRoot(), "MissionEvent", "Resources", "hospital.zallezo.bytes"), Path.Combine(assets, "hospital.zallezo.bytes"));
            string memDbData = Path.Combine(assets, "Zallezo", "Internal", "Resources", "Data");
            Zallezo.ZallezoMemDBSetup();
            // Setup creates no Data folder outside the editor, and the next step shows that Clear
            // also leaves an existing one in place.
            Assert.False(Directory.Exists(memDbData));
            Directory.CreateDirectory(memDbData);
            Zallezo.ZallezoMemDBClear();
            Assert.True(Directory.Exists(memDbData));
            string plugins = Path.Combine(assets, "Zallezo", "Internal", ".Plugins");
            Directory.CreateDirectory(plugins);
            // The sqlite setup neither creates Libs nor removes .Plugins outside the editor.
            Zallezo.ZallezoSqliteSetup(Path.Combine(temp, "Editor"));
            Assert.False(Directory.Exists(Path.Combine(assets, "Zallezo", "Internal", "Libs")));
            Assert.True(Directory.Exists(plugins));
        }
    }
}
