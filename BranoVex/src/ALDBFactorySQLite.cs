using System;
using System.Collections.Generic;
using System.IO;
using BranoVex;

namespace BranoVex
{
    /// <summary>
    /// Database factory creating one sqlite database connection per language.
    /// </summary>
    internal class ALDBFactorySQLite: IALDBFactory
    {

        public ALDBFactorySQLite ()
        {
        }

        /// <summary>
        /// Key is the language code. Only the write below is locked; reads and Clear are not.
        /// </summary>
        Dictionary<string, IALDatabase> databases = new Dictionary<string, IALDatabase>();

        public void Clear() {
            databases.Clear();
        }

        /// <summary>
        /// Retrieves the databases created for all languages.
        /// </summary>
        /// <returns>The databases.
        /// key is the language value is <see cref="IALDatabase"/></returns>
        public Dictionary<string, IALDatabase> GetDatabases() {
            // Returns the live dictionary, not a copy.
            return this.databases;       
        }

        /// <summary>
        /// Gets the database object for language from the factory instance.
        /// </summary>
        /// <returns><see cref="IALDatabase"/> for language.</returns>
        /// <param name="language">Language.</param>
        /// <param name="createIfNotExists">If set to <c>true</c>, database for language will be created if it does not yet exist.</param>
        /// <param name="dataDir">Data directory to look for database file or store new database file.</param>
        public IALDatabase GetDatabaseForLanguage(string language, bool createIfNotExists, string dataDir) {

            // Null language or directory gives null rather than an exception.
            if (language == null || dataDir == null) {
                return null;
            }
            IALDatabase db = null;
            if (databases.ContainsKey (language)) {
                db = databases [language];
            }
            if (db == null) {
                string filePath = Path.Combine (dataDir, GetDBFileName (language));

                // Without createIfNotExists, a language with no file on disk yields null and
                // nothing is cached.
                if (!createIfNotExists && !File.Exists (filePath)) {
                    return db;
                }
                db = new ALDatabaseSqlite (filePath);

                // A language lookup maps to one cached database object and is opened only once.
                lock (this.databases) {
                    this.databases [language] = db;
                }
            }

            return db;
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="language">Language.</param>
        /// <param name="dataDir">Data dir.</param>
        public void PersistDatabaseForLanguage(string language, string dataDir) {
        }

        /// <summary>
        /// A null language throws in ContainsKey before the null check in GetDatabaseForLanguage is
        /// reached.
        /// </summary>
        public bool IsLanguageSupported(string language, string dataDir) {
            bool ret = databases.ContainsKey (language);
            if (!ret) {
                // attempts to search for database on file system
                GetDatabaseForLanguage (language, false, dataDir);
                ret = databases.ContainsKey (language);
            }
            return ret;
        }

        private string GetDBFileName(string language) {
            // "de" maps to "de.sqlite".
            return String.Format ("{0}.sqlite", language);
        }

    }

}
