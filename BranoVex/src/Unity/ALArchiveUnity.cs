/*
 * Builds the SDK's on-disk string stores from a JSON settings archive and reads back the app info
 * written with them. CreateFilesAndDirectories loads the archive from Resources, or takes a
 * stream, and hands it to Unpack. Unpack writes app.zallezo under the target folder and one SQLite
 * file per language in a subfolder named after the app's _id. LoadAppInfo and GetDatabaseDir look
 * under dataDir/Zallezo, the folder the Resources path unpacks to, so they find the files only
 * when given the same dataDir. Unpack logs every failure and returns false.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BranoVex.Unity
{
    /// <summary>
    /// Implementation of <see cref="BranoVex.IALArchive"/> for SQLite string stores. The settings
    /// archive ("&lt;name&gt;.zallezo.bytes", loaded from Resources as "&lt;name&gt;.zallezo") is a
    /// JSON document: {"app": {app info}, "languages": {lang: {"entries": {key: {"value", "draft"}},
    /// "groups": {name: version}}}}. Unpacking it writes "app.zallezo" and one SQLite file per
    /// language in the folder "&lt;appId&gt;".
    /// </summary>
    internal class ALArchiveUnity : IALArchive
    {
        /// <summary>
        /// Subfolder of the data directory that holds app.zallezo and the per-app folder;
        /// LoadAppInfo and GetDatabaseDir build the same path.
        /// </summary>
        const string ZALLEZO_DIR_NAME = "Zallezo";
        const string ZALLEZO_APPINFO_NAME = "app.zallezo";

        public ALArchiveUnity()
        {
        }

        public bool CreateFilesAndDirectories(string dataDir, string settingsFilePath, string settingsFileName, bool skipExistingDirectories)
        {
            ALLog.Debug("CreateFilesAndDirectories datadir {0}, settings {1}", dataDir, settingsFilePath);
            // Resources.Load gives null when no asset exists at that path, so the method returns
            // false without touching the disk.
            TextAsset archive = Resources.Load<TextAsset>(settingsFilePath);
            if (archive == null)
            {
                ALLog.Error("Settings archive {0} not found in Resources.", settingsFilePath);
                return false;
            }
            using (Stream stream = new MemoryStream(archive.bytes))
            {
                return Unpack(Path.Combine(dataDir, ZALLEZO_DIR_NAME), stream, skipExistingDirectories);
            }
        }

        /// <summary>
        /// Unpacks a settings archive into destDir; existing language files are replaced.
        /// </summary>
        public bool CreateFilesAndDirectories(string destDir, Stream archive)
        {
            // destDir is used as given, without the Zallezo subfolder, and language files that
            // already exist are always rebuilt.
            return Unpack(destDir, archive, false);
        }

        private bool Unpack(string destDir, Stream archive, bool skipExisting)
        {
            try
            {
                JObject json;
                using (StreamReader reader = new StreamReader(archive))
                {
                    json = JObject.Parse(reader.ReadToEnd());
                }
                // A missing "app" object or "_id" throws, either in the cast or in Path.Combine
                // with null, and the catch below turns it into false; files written before the
                // failure stay on disk.
                JObject app = (JObject)json["app"];
                string appId = (string)app["_id"];
                string appDir = Path.Combine(destDir, appId);
                Directory.CreateDirectory(appDir);
                // app.zallezo is rewritten on every unpack, even when skipExisting keeps the
                // language files.
                File.WriteAllText(Path.Combine(destDir, ZALLEZO_APPINFO_NAME), app.ToString());

                // An archive without a "languages" object still succeeds, with only the app info
                // written.
                JObject languages = json["languages"] as JObject ?? new JObject();
                foreach (JProperty language in languages.Properties())
                {
                    string dbFile = Path.Combine(appDir, language.Name + ".sqlite");
                    // don't replace existing databases at start: they hold the updated strings.
                    if (File.Exists(dbFile))
                    {
                        // With skipExisting the existing file is kept untouched; otherwise it is
                        // deleted, so the copy starts from an empty database.
                        if (skipExisting)
                        {
                            continue;
                        }
                        File.Delete(dbFile);
                    }
                    ALDatabaseMem.CopyJson((JObject)language.Value, new ALDatabaseSqlite(dbFile));
                    ALLog.Debug("Created sqlite DB file : {0}", dbFile);
                }
            }
            catch (Exception ex)
            {
                ALLog.Error("Error trying to unpack the Zallezo settings archive! {0}", ex);
                return false;
            }
            return true;
        }

        public ALAppInfo LoadAppInfo(string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null)
        {
            try
            {
                // On a missing or unreadable file the error is logged and info comes back as
                // passed in, which is null when none was given.
                string json = File.ReadAllText(Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), ZALLEZO_APPINFO_NAME));
                if (info != null)
                {
                    // Fills the caller's object in place, so fields absent from the JSON keep
                    // their old values.
                    JsonUtility.FromJsonOverwrite(json, info);
                }
                else
                {
                    info = JsonUtility.FromJson<ALAppInfo>(json);
                }
            }
            catch (Exception ex)
            {
                ALLog.Error("Error trying to read AppInfo! {0}", ex);
            }
            return info;
        }

        public string GetDatabaseDir(string dataDir, string appId)
        {
            return Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), appId);
        }
    }
}
