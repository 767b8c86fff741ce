using System.IO;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using BranoVex;
using UnityEngine;

namespace BranoVex.Unity
{
    /// <summary>
    /// Implementation of <see cref="BranoVex.IALArchive"/> which uses in-memory database objects
    /// instead of sqlite files.
    /// Used mostly for blackberry (no sqlite support)
    /// </summary>
    internal class ALArchiveUnityMemDB : IALArchive
    {
        const string ZALLEZO_DIR_NAME = "Zallezo";
        const string ZALLEZO_APPINFO_NAME = "app.zallezo";
        const string ZALLEZO_RESOURCE_DATA_SUBDIR = "Data";

        public ALArchiveUnityMemDB()
        {
        }



        /// <summary>
        /// Creates the files and directory structure from asset files shipped with the application.
        /// Blackberry implementation with In-memory database
        /// instead of sqlite files is using Dictionaries of languages.
        /// </summary>
        /// <returns><c>true</c>, if files were crated, <c>false</c> otherwise.</returns>
        /// <param name="dataDir">Data directory.</param>
        /// <param name="settingsFilePath">Settings file path.</param>
        /// <param name="settingsFileName">Settings file name.</param>
        /// <param name="skipExistingDirectories">Set to <c>true</c> to skip existing directories.</param>
        public bool CreateFilesAndDirectories(string dataDir, string settingsFilePath, string settingsFileName, bool skipExistingDirectories)
        {
            ALLog.Debug("CreateFilesAndDirectoriesMemDB datadir {0}, settingsFilename {1}",dataDir,settingsFileName);
            try
            {

                // Resources path fragment. The settings name acts as a subfolder under Data.
                string dataForConfig = Path.Combine(ZALLEZO_RESOURCE_DATA_SUBDIR, settingsFileName);
                ALAppInfo info = LoadAppInfo(dataDir, settingsFilePath, settingsFileName);

                // Throws if LoadAppInfo returned null; the catch then turns this into a false
                // result.
                string databaseDirectory = GetDatabaseDir(dataDir, info.AppId);

                //Correct location of db
                Directory.CreateDirectory(databaseDirectory);

                TextAsset languagesListText = Resources.Load<TextAsset>(Path.Combine(dataForConfig, "languages.zallezo"));
                //Load the list of languages stored in build folder. List of languages will be written in this file.
                string[] languages = Regex.Split(languagesListText.text.Trim(), "\r\n|\r|\n");

                //For each language supported
                foreach (string lang in languages)
                {
                    string fileName = lang + ".zallezo";
                    string pathToInMemoryDatabase = Path.Combine(databaseDirectory, fileName);

                    // don't update existing databases! all data stored in here is important!
                    if (skipExistingDirectories && File.Exists(pathToInMemoryDatabase))
                    {
                        ALLog.Debug("Serialized mem DB file already exists, skipping : {0}", pathToInMemoryDatabase);
                        continue;
                    }
                    //Use this list of languages to read the corresponding text files
                    TextAsset serializedInMemoryDatabase = Resources.Load<TextAsset>(Path.Combine(dataForConfig, fileName));
                    // Throws if the bundled asset for this language is missing, which aborts the
                    // remaining languages.
                    File.WriteAllBytes(pathToInMemoryDatabase, serializedInMemoryDatabase.bytes);
                    ALLog.Debug("Created serialized mem DB file : {0}", pathToInMemoryDatabase);

                }

            } catch (Exception ex)
            {
                ALLog.Error("Error trying to create Zallezo data structure! {0}", ex, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When info is passed, its fields are overwritten in place; otherwise a new instance is
        /// created. On failure the incoming info, possibly null, is returned.
        /// </summary>
        public ALAppInfo LoadAppInfo(string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null)
        {
            // load app info
            try
            {
                string dataForConfig = Path.Combine(ZALLEZO_RESOURCE_DATA_SUBDIR, settingsFileName);
                string appInfoFilePath = Path.Combine(dataForConfig, ZALLEZO_APPINFO_NAME);

                TextAsset appInfoText = Resources.Load<TextAsset>(appInfoFilePath);
                string json = appInfoText != null ? appInfoText.text : null;
                // A missing asset leaves json null, and the JsonUtility calls below then fail into
                // the catch.
                if (appInfoText == null)
                {
                    ALLog.Debug("Couldn't load appInfo from Resources {0}", appInfoFilePath);
                }

                if (info != null)
                {
                    JsonUtility.FromJsonOverwrite(json, info);
                }
                else {
                    info = JsonUtility.FromJson<ALAppInfo>(json);
                }


            }
            catch (Exception ex)
            {
                ALLog.Error("Error trying to read AppInfo from string! Please make sure you executed 'Zallezo->Initialize->For In-Memory DB' in the editor.", ex);
            }

            return info;
        }

        public string GetDatabaseDir(string dataDir, string appId)
        {
            // Layout is dataDir/Zallezo/appId.
            return Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), appId);
        }
    }
}
