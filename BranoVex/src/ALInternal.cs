using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BranoVex
{
    /// <summary>
    /// The SDK core: lays out the shipped strings at start, looks strings up in the current
    /// language (plural forms, format arguments, drafts in draft mode), updates them from the string
    /// server, collects missing entries, and uploads screenshots with the strings shown on them.
    /// The platform reaches it through <see cref="IALConfig"/>; HTTP, screen capture and upload go
    /// through the delegates set there, and callbacks may come back on any thread.
    ///
    /// Settings read: "ZallezoSettingsFile" (name of the shipped settings, e.g. "game.zallezo"),
    /// "ZallezoServerUrl" (base URL of the string server), "ZallezoDraftModeKey" (key that turns
    /// draft mode on and off).
    ///
    /// String server: POST {url}/apps/{appId}/strings with
    /// {"languages": [...], "groups": [...] or null for all, "versions": {lang: {group: version}},
    /// "missing": {lang: {key: defaultValue}}}; the answer is
    /// {"languages": {lang: {group: {"version": n, "entries": {key: {"value": "...", "draft": "..."}}}}}}
    /// with only the groups newer than the versions sent. GET {url}/apps/{appId}/screenTags answers a
    /// JSON array of tags. Screenshots are posted as a form to {url}/apps/{appId}/screenshots.
    /// </summary>
    internal class ALInternal
    {
        internal const string SETTING_SETTINGS_FILE = "ZallezoSettingsFile";
        internal const string SETTING_SERVER_URL = "ZallezoServerUrl";
        internal const string SETTING_DRAFT_MODE_KEY = "ZallezoDraftModeKey";

        private const int REQUEST_TIMEOUT_MS = 30000;
        // How long the draft mode touch must be held before the dialog is asked for.
        private const int DRAFT_MODE_HOLD_MS = 1500;

        private static ALInternal instance;
        private static readonly object instanceLock = new object();

        private readonly object dbLock = new object();
        private IALConfig config;
        private IALDBFactory dbFactory;
        private ALAppInfo appInfo;
        private string dbDir;
        private string currentLanguage;
        private bool initialized;
        private bool wasUpdatedOnce;
        private bool lastUpdateHadNewStrings;
        private readonly Dictionary<string, Dictionary<string, string>> missingEntries = new Dictionary<string, Dictionary<string, string>>();
        private Timer draftModeTimer;

        internal static ALInternal Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new ALInternal();
                    }
                    return instance;
                }
            }
        }

        internal bool Initialized { get { return initialized; } }
        internal bool WasUpdatedOnce { get { return wasUpdatedOnce; } }
        internal bool LastUpdateHadNewStrings { get { return lastUpdateHadNewStrings; } }
        internal bool DraftModeEnabled { get { return appInfo != null && appInfo.DraftModeEnabled; } }
        internal bool DraftModeActive { get { return appInfo != null && appInfo.DraftModeActive; } }

        private string ServerUrl
        {
            get
            {
                string url = config.GetSetting(SETTING_SERVER_URL);
                return string.IsNullOrEmpty(url) ? null : url.TrimEnd('/') + "/apps/" + Uri.EscapeDataString(appInfo.AppId);
            }
        }

        internal void Init(IALConfig config)
        {
            lock (instanceLock)
            {
                if (initialized)
                {
                    return;
                }
                this.config = config;
                string settingsFile = config.GetSetting(SETTING_SETTINGS_FILE);
                if (string.IsNullOrEmpty(settingsFile))
                {
                    ALLog.Error("Init: the setting {0} naming the shipped settings is missing.", SETTING_SETTINGS_FILE);
                    return;
                }
                string dataDir = config.DataDir;
                IALArchive archive = config.CreateArchive();
                if (!archive.CreateFilesAndDirectories(dataDir, settingsFile, settingsFile, true))
                {
                    ALLog.Error("Init: could not lay out the data of {0}.", settingsFile);
                    return;
                }
                ALAppInfo info = archive.LoadAppInfo(dataDir, settingsFile, settingsFile);
                if (info == null || string.IsNullOrEmpty(info.AppId) || string.IsNullOrEmpty(info.BaseLanguage))
                {
                    ALLog.Error("Init: no valid app info in {0}.", settingsFile);
                    return;
                }
                appInfo = info;
                dbFactory = config.CreateDBFactory();
                dbDir = archive.GetDatabaseDir(dataDir, info.AppId);
                currentLanguage = SupportedForm(CultureInfo.CurrentUICulture.Name) ?? info.BaseLanguage;
                initialized = true;
                ALLog.Info("Initialized app {0}, language {1}, languages {2}", info.AppId, currentLanguage, string.Join(",", AvailableLanguages));
            }
        }

        #region Languages

        internal List<string> DefaultRequestLanguages
        {
            get
            {
                List<string> languages = new List<string>();
                if (!initialized)
                {
                    return languages;
                }
                foreach (string l in new[] { currentLanguage, ParentLanguage(currentLanguage), appInfo.BaseLanguage })
                {
                    if (!string.IsNullOrEmpty(l) && !languages.Contains(l))
                    {
                        languages.Add(l);
                    }
                }
                return languages;
            }
        }

        internal IEnumerable<string> AvailableLanguages
        {
            get
            {
                if (!initialized || !Directory.Exists(dbDir))
                {
                    return new List<string>();
                }
                return Directory.GetFiles(dbDir)
                    .Select(f => Path.GetFileName(f).Split('.')[0])
                    .Distinct()
                    .Where(l => l.Length > 0 && IsSupported(l))
                    .OrderBy(l => l, StringComparer.Ordinal)
                    .ToList();
            }
        }

        internal bool SetLanguage(string language)
        {
            if (!initialized || string.IsNullOrEmpty(language))
            {
                return false;
            }
            string supported = SupportedForm(language);
            if (supported == null)
            {
                ALLog.Warn("SetLanguage: no strings for language {0}.", language);
                return false;
            }
            currentLanguage = supported;
            appInfo.ChosenLanguage = supported;
            return true;
        }

        private static string ParentLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            int dash = language.IndexOfAny(new[] { '-', '_' });
            return dash > 0 ? language.Substring(0, dash) : null;
        }

        // The language itself when it has strings, else its parent ("de" for "de-AT"), else null.
        private string SupportedForm(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            if (IsSupported(language))
            {
                return language;
            }
            string parent = ParentLanguage(language);
            return parent != null && IsSupported(parent) ? parent : null;
        }

        private bool IsSupported(string language)
        {
            lock (dbLock)
            {
                return dbFactory.IsLanguageSupported(language, dbDir);
            }
        }

        private IALDatabase Database(string language)
        {
            lock (dbLock)
            {
                return dbFactory.GetDatabaseForLanguage(language, false, dbDir);
            }
        }

        internal void CloseDatabases()
        {
            if (dbFactory == null)
            {
                return;
            }
            lock (dbLock)
            {
                dbFactory.Clear();
            }
        }

        #endregion Languages

        #region Lookup

        internal string GetString(string id, string defaultValue, object[] formatArgs)
        {
            string text = Lookup(id);
            if (text == null)
            {
                CollectMissing(id, defaultValue);
                text = defaultValue;
            }
            return InsertArgs(text, formatArgs);
        }

        /// <summary>
        /// Plural forms are stored as "id[zero]", "id[one]", "id[two]", "id[few]", "id[many]" and
        /// "id[other]"; "zero" is used for 0 when present, otherwise the category of the current
        /// language's plural rule, then "other", then the plain id.
        /// </summary>
        internal string GetQuantityString(string id, string defaultValue, int quantity, object[] formatArgs)
        {
            string text = null;
            if (quantity == 0)
            {
                text = Lookup(id + "[zero]");
            }
            if (text == null)
            {
                text = Lookup(id + "[" + PluralCategory(currentLanguage, quantity) + "]") ?? Lookup(id + "[other]") ?? Lookup(id);
            }
            if (text == null)
            {
                CollectMissing(id, defaultValue);
                text = defaultValue;
            }
            return InsertArgs(text, formatArgs);
        }

        // The entry's value in the current language (its draft in draft mode), or null.
        private string Lookup(string id)
        {
            if (!initialized || string.IsNullOrEmpty(id))
            {
                return null;
            }
            ALLanguageEntry entry = null;
            IALDatabase db = Database(currentLanguage);
            if (db != null)
            {
                lock (dbLock)
                {
                    entry = db.EntryForKey(id);
                }
            }
            if (entry == null)
            {
                return null;
            }
            if (DraftModeActive && !string.IsNullOrEmpty(entry.Draft))
            {
                return entry.Draft;
            }
            return string.IsNullOrEmpty(entry.Value) ? null : entry.Value;
        }

        internal static string PluralCategory(string language, int n)
        {
            n = Math.Abs(n);
            int n10 = n % 10, n100 = n % 100;
            switch (ParentLanguage(language) ?? language)
            {
                case "ja": case "zh": case "ko": case "th": case "vi": case "id": case "ms":
                    return "other";
                case "fr": case "pt":
                    return n <= 1 ? "one" : "other";
                case "ru": case "uk": case "be": case "sr": case "hr": case "bs":
                    if (n10 == 1 && n100 != 11) return "one";
                    if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14)) return "few";
                    return "many";
                case "pl":
                    if (n == 1) return "one";
                    if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14)) return "few";
                    return "many";
                case "cs": case "sk":
                    if (n == 1) return "one";
                    return n >= 2 && n <= 4 ? "few" : "other";
                case "ar":
                    if (n == 0) return "zero";
                    if (n == 1) return "one";
                    if (n == 2) return "two";
                    if (n100 >= 3 && n100 <= 10) return "few";
                    return n100 >= 11 ? "many" : "other";
                default:
                    return n == 1 ? "one" : "other";
            }
        }

        /// <summary>
        /// A single Dictionary&lt;string,string&gt; argument replaces "%{key}" placeholders; other
        /// arguments go through string.Format. No arguments leave the text as it is.
        /// </summary>
        private static string InsertArgs(string text, object[] formatArgs)
        {
            if (text == null || formatArgs == null || formatArgs.Length == 0)
            {
                return text;
            }
            Dictionary<string, string> dic = formatArgs.Length == 1 ? formatArgs[0] as Dictionary<string, string> : null;
            if (dic != null)
            {
                foreach (KeyValuePair<string, string> entry in dic)
                {
                    text = text.Replace("%{" + entry.Key + "}", entry.Value);
                }
                return text;
            }
            try
            {
                return string.Format(text, formatArgs);
            }
            catch (FormatException e)
            {
                ALLog.Error("Format arguments do not fit \"{0}\": {1}", text, e.Message);
                return text;
            }
        }

        internal Dictionary<string, string> GetStringsForLanguage(string language)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            IALDatabase db = initialized && !string.IsNullOrEmpty(language) ? Database(language) : null;
            if (db == null)
            {
                ALLog.Warn("GetStringsForLanguage: no strings for language {0}.", language);
                return strings;
            }
            lock (dbLock)
            {
                foreach (string key in db.GetEntryIDList())
                {
                    strings[key] = db.EntryForKey(key).Value;
                }
            }
            return strings;
        }

        #endregion Lookup

        #region Missing entries

        private void CollectMissing(string id, string defaultValue)
        {
            if (appInfo != null && appInfo.CollectMissingEnabled && !string.IsNullOrEmpty(defaultValue))
            {
                AddMissing(currentLanguage, id, defaultValue);
            }
        }

        private bool AddMissing(string language, string key, string value)
        {
            lock (missingEntries)
            {
                Dictionary<string, string> forLanguage;
                if (!missingEntries.TryGetValue(language, out forLanguage))
                {
                    missingEntries[language] = forLanguage = new Dictionary<string, string>();
                }
                if (forLanguage.ContainsKey(key))
                {
                    return false;
                }
                forLanguage[key] = value;
                return true;
            }
        }

        /// <summary>
        /// Keeps an entry that the language lacks, to be sent to the string server with the next
        /// update. False when the language or key is empty, or the entry exists or is kept already.
        /// </summary>
        internal bool StoreMissingEntry(string language, string key, string value)
        {
            if (!initialized || string.IsNullOrEmpty(language) || string.IsNullOrEmpty(key))
            {
                return false;
            }
            IALDatabase db = Database(language);
            if (db != null)
            {
                lock (dbLock)
                {
                    if (db.EntryForKey(key) != null)
                    {
                        return false;
                    }
                }
            }
            return AddMissing(language, key, value);
        }

        #endregion Missing entries

        #region Update

        private Dictionary<string, string> Headers(bool json)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Authorization"] = "Bearer " + appInfo.ApiSecret;
            if (json)
            {
                headers["Content-Type"] = "application/json";
            }
            return headers;
        }

        private static bool IsSuccess(string responseCode)
        {
            int code;
            return int.TryParse(responseCode, out code) && code >= 200 && code < 300;
        }

        internal void Update(List<string> groups, List<string> languages, ZallezoCallbackDelegate cb, object userData)
        {
            HttpRequestDelegate http = initialized ? config.GetDelegate<HttpRequestDelegate>() : null;
            string url = initialized ? ServerUrl : null;
            if (http == null || url == null)
            {
                ALLog.Error("Update: not initialized, or no server URL set ({0}).", SETTING_SERVER_URL);
                FinishUpdate(false, false, cb);
                return;
            }
            List<string> requested = languages ?? DefaultRequestLanguages;
            JObject versions = new JObject();
            foreach (string language in requested)
            {
                JObject forLanguage = new JObject();
                IALDatabase db = Database(language);
                if (db != null)
                {
                    lock (dbLock)
                    {
                        foreach (string group in db.GetGroupNameList())
                        {
                            forLanguage[group] = db.GetGroupVersion(group);
                        }
                    }
                }
                versions[language] = forLanguage;
            }
            Dictionary<string, Dictionary<string, string>> missing;
            lock (missingEntries)
            {
                missing = missingEntries.ToDictionary(p => p.Key, p => new Dictionary<string, string>(p.Value));
            }
            JObject body = new JObject
            {
                ["languages"] = new JArray(requested),
                ["groups"] = groups == null ? null : new JArray(groups),
                ["versions"] = versions,
                ["missing"] = JObject.FromObject(missing)
            };
            ALLog.Debug("Update languages {0}", string.Join(",", requested));
            http(url + "/strings", Headers(true), "POST", body.ToString(Formatting.None), REQUEST_TIMEOUT_MS,
                (code, stream) => OnUpdateResponse(code, stream, missing, cb));
        }

        private void OnUpdateResponse(string responseCode, Stream stream, Dictionary<string, Dictionary<string, string>> missingSent, ZallezoCallbackDelegate cb)
        {
            if (!IsSuccess(responseCode) || stream == null)
            {
                ALLog.Error("Update failed with response code {0}.", responseCode);
                FinishUpdate(false, false, cb);
                return;
            }
            bool newStrings = false;
            try
            {
                JObject response;
                using (StreamReader reader = new StreamReader(stream))
                {
                    response = JObject.Parse(reader.ReadToEnd());
                }
                JObject languages = response["languages"] as JObject ?? new JObject();
                lock (dbLock)
                {
                    foreach (JProperty language in languages.Properties())
                    {
                        IALDatabase db = dbFactory.GetDatabaseForLanguage(language.Name, true, dbDir);
                        foreach (JProperty group in ((JObject)language.Value).Properties())
                        {
                            JObject entries = group.Value["entries"] as JObject ?? new JObject();
                            foreach (JProperty entry in entries.Properties())
                            {
                                string value = (string)entry.Value["value"];
                                string draft = (string)entry.Value["draft"];
                                ALLanguageEntry old = db.EntryForKey(entry.Name);
                                if (old == null || old.Value != value || old.Draft != draft)
                                {
                                    newStrings = true;
                                    db.CreateOrUpdateEntry(entry.Name, value, draft);
                                }
                            }
                            db.CreateOrUpdateGroup(group.Name, (int)group.Value["version"]);
                        }
                        dbFactory.PersistDatabaseForLanguage(language.Name, dbDir);
                    }
                }
            }
            catch (Exception e)
            {
                ALLog.Error("Update: could not read the answer: {0}", e.Message);
                FinishUpdate(false, false, cb);
                return;
            }
            lock (missingEntries)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> sent in missingSent)
                {
                    Dictionary<string, string> kept;
                    if (missingEntries.TryGetValue(sent.Key, out kept))
                    {
                        foreach (string key in sent.Value.Keys)
                        {
                            kept.Remove(key);
                        }
                    }
                }
            }
            FinishUpdate(true, newStrings, cb);
        }

        private void FinishUpdate(bool success, bool newStrings, ZallezoCallbackDelegate cb)
        {
            lastUpdateHadNewStrings = success && newStrings;
            if (success)
            {
                wasUpdatedOnce = true;
            }
            if (cb != null)
            {
                cb(success);
            }
        }

        #endregion Update

        #region Screenshots and draft mode

        /// <summary>
        /// Collects the strings on screen, captures the screen and uploads both: the image as
        /// "file", and {"screenTag", "language", "strings": [{id, value, x, y, w, h}], "ids"} as
        /// "stringBody".
        /// </summary>
        internal void CaptureScreenshot(string screenTag, List<string> ids, ZallezoCallbackDelegate cb)
        {
            CaptureScreenshotDelegate capture = initialized ? config.GetDelegate<CaptureScreenshotDelegate>() : null;
            UploadScreenshotDelegate upload = initialized ? config.GetDelegate<UploadScreenshotDelegate>() : null;
            string url = initialized ? ServerUrl : null;
            if (capture == null || upload == null || url == null)
            {
                ALLog.Error("CaptureScreenshot: not initialized, or no server URL set ({0}).", SETTING_SERVER_URL);
                if (cb != null) cb(false);
                return;
            }
            CollectStringsOnScreenDelegate collect = config.GetDelegate<CollectStringsOnScreenDelegate>();
            List<ALStringPosition> strings = collect != null ? collect() : new List<ALStringPosition>();
            string language = currentLanguage;
            capture(delegate (byte[] png)
            {
                if (png == null)
                {
                    ALLog.Error("CaptureScreenshot: no image for tag {0}.", screenTag);
                    if (cb != null) cb(false);
                    return;
                }
                JObject body = new JObject
                {
                    ["screenTag"] = screenTag,
                    ["language"] = language,
                    ["strings"] = JArray.FromObject(strings),
                    ["ids"] = ids == null ? new JArray() : new JArray(ids)
                };
                upload(url + "/screenshots", Headers(false), body.ToString(Formatting.None), png, delegate (bool success)
                {
                    if (cb != null) cb(success);
                });
            });
        }

        /// <summary>
        /// Asks the string server for the screen tags; the callback gets an empty list on failure.
        /// </summary>
        internal void LoadScreenTags(Action<List<string>> cb)
        {
            HttpRequestDelegate http = initialized ? config.GetDelegate<HttpRequestDelegate>() : null;
            string url = initialized ? ServerUrl : null;
            if (http == null || url == null)
            {
                cb(new List<string>());
                return;
            }
            http(url + "/screenTags", Headers(false), "GET", null, REQUEST_TIMEOUT_MS, delegate (string code, Stream stream)
            {
                List<string> tags = new List<string>();
                if (IsSuccess(code) && stream != null)
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            tags = JArray.Parse(reader.ReadToEnd()).Select(t => (string)t).ToList();
                        }
                    }
                    catch (Exception e)
                    {
                        ALLog.Error("LoadScreenTags: could not read the answer: {0}", e.Message);
                    }
                }
                else
                {
                    ALLog.Error("LoadScreenTags failed with response code {0}.", code);
                }
                cb(tags);
            });
        }

        internal void ForceDraftModeActive(bool active)
        {
            if (appInfo != null)
            {
                appInfo.DraftModeActive = active;
            }
        }

        /// <summary>
        /// Turns draft mode on or off when the app allows draft mode and the key matches the
        /// configured draft mode key (letters in either case).
        /// </summary>
        internal bool SetDraftModeActive(string key, bool active)
        {
            string expected = initialized ? config.GetSetting(SETTING_DRAFT_MODE_KEY) : null;
            if (!DraftModeEnabled || string.IsNullOrEmpty(expected) || !string.Equals(key, expected, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            appInfo.DraftModeActive = active;
            return true;
        }

        /// <summary>
        /// After the draft mode touch has been held for a while, calls back (on a worker thread) with
        /// the current draft mode state.
        /// </summary>
        internal void StartDraftModeTimer(Action<bool, bool> cb)
        {
            lock (instanceLock)
            {
                CancelDraftModeTimer();
                draftModeTimer = new Timer(delegate { cb(DraftModeActive, DraftModeEnabled); }, null, DRAFT_MODE_HOLD_MS, Timeout.Infinite);
            }
        }

        internal void CancelDraftModeTimer()
        {
            lock (instanceLock)
            {
                if (draftModeTimer != null)
                {
                    draftModeTimer.Dispose();
                    draftModeTimer = null;
                }
            }
        }

        #endregion Screenshots and draft mode
    }
}
