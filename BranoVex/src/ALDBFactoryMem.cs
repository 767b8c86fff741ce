using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BranoVex
{
    /// <summary>
    /// Database factory keeping each language's strings in memory. A database is read from, and
    /// persisted to, "&lt;dataDir&gt;/&lt;language&gt;&lt;DBfileExtension&gt;" as JSON:
    /// {"entries": {"key": {"value": "...", "draft": "..."}}, "groups": {"name": version}}.
    /// </summary>
    internal class ALDBFactoryMem : IALDBFactory
    {
        Dictionary<string, IALDatabase> databases = new Dictionary<string, IALDatabase>();

        internal ALDBFactoryMem()
        {
            DBfileExtension = ".zallezo";
        }

        internal string DBfileExtension { get; set; }

        public void Clear()
        {
            databases.Clear();
        }

        public IALDatabase GetDatabaseForLanguage(string language, bool createIfNotExists, string dataDir)
        {
            if (language == null || dataDir == null)
            {
                return null;
            }
            IALDatabase db;
            if (databases.TryGetValue(language, out db) && db != null)
            {
                return db;
            }
            string filePath = Path.Combine(dataDir, language + DBfileExtension);
            if (File.Exists(filePath))
            {
                db = ALDatabaseMem.FromJson(JObject.Parse(File.ReadAllText(filePath)));
            }
            else if (createIfNotExists)
            {
                db = new ALDatabaseMem();
            }
            else
            {
                return null;
            }
            lock (databases)
            {
                databases[language] = db;
            }
            return db;
        }

        public void PersistDatabaseForLanguage(string language, string dataDir)
        {
            IALDatabase db;
            if (databases.TryGetValue(language, out db) && db is ALDatabaseMem)
            {
                Directory.CreateDirectory(dataDir);
                File.WriteAllText(Path.Combine(dataDir, language + DBfileExtension), ((ALDatabaseMem)db).ToJson().ToString());
            }
        }

        public bool IsLanguageSupported(string language, string dataDir)
        {
            if (!databases.ContainsKey(language))
            {
                GetDatabaseForLanguage(language, false, dataDir);
            }
            return databases.ContainsKey(language);
        }
    }

    /// <summary>
    /// The strings of one language held in dictionaries.
    /// </summary>
    internal class ALDatabaseMem : IALDatabase
    {
        readonly SortedDictionary<string, ALLanguageEntry> entries = new SortedDictionary<string, ALLanguageEntry>();
        readonly SortedDictionary<string, int> groups = new SortedDictionary<string, int>();

        public IEnumerable<string> GetEntryIDList()
        {
            lock (entries) return entries.Keys.ToList();
        }

        public ALLanguageEntry EntryForKey(string key)
        {
            ALLanguageEntry e;
            lock (entries) return key != null && entries.TryGetValue(key, out e) ? e : null;
        }

        public void CreateOrUpdateEntry(string key, string value, string draft)
        {
            lock (entries) entries[key] = new ALLanguageEntry(key, value, draft);
        }

        public IEnumerable<string> GetGroupNameList()
        {
            lock (entries) return groups.Keys.ToList();
        }

        public int GetGroupVersion(string group)
        {
            int v;
            lock (entries) return groups.TryGetValue(group, out v) ? v : 0;
        }

        public void CreateOrUpdateGroup(string group, int version)
        {
            lock (entries) groups[group] = version;
        }

        internal JObject ToJson()
        {
            JObject e = new JObject();
            JObject g = new JObject();
            lock (entries)
            {
                foreach (ALLanguageEntry entry in entries.Values)
                {
                    e[entry.Key] = new JObject { ["value"] = entry.Value, ["draft"] = entry.Draft };
                }
                foreach (KeyValuePair<string, int> group in groups)
                {
                    g[group.Key] = group.Value;
                }
            }
            return new JObject { ["entries"] = e, ["groups"] = g };
        }

        /// <summary>
        /// Fills a database from the JSON form above; also used to read the shipped settings archive.
        /// </summary>
        internal static ALDatabaseMem FromJson(JObject json)
        {
            ALDatabaseMem db = new ALDatabaseMem();
            CopyJson(json, db);
            return db;
        }

        internal static void CopyJson(JObject json, IALDatabase db)
        {
            JObject e = json["entries"] as JObject;
            if (e != null)
            {
                foreach (JProperty p in e.Properties())
                {
                    db.CreateOrUpdateEntry(p.Name, (string)p.Value["value"], (string)p.Value["draft"]);
                }
            }
            JObject g = json["groups"] as JObject;
            if (g != null)
            {
                foreach (JProperty p in g.Properties())
                {
                    db.CreateOrUpdateGroup(p.Name, (int)p.Value);
                }
            }
        }
    }
}
