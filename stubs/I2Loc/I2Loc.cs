// Stand-in for the I2 Localization library: terms looked up in a language source shipped as data (Resources/I2Languages.json).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource
    {
        internal class Language { [JsonProperty] internal string name; [JsonProperty] internal string code; }

        internal string name;
        [JsonProperty] internal List<Language> languages = new List<Language>();
        // term -> one translation per language, in the order of languages
        [JsonProperty] internal Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        internal static LanguageSource Load(string resourceName)
        {
            var asset = Resources.Load<TextAsset>(resourceName);
            if (asset == null) return null;
            var source = JsonConvert.DeserializeObject<LanguageSource>(asset.text);
            source.name = resourceName;
            return source;
        }

        internal string Translate(string term, int languageIndex)
        {
            if (term == null || !terms.TryGetValue(term, out var row) || row == null || row.Length == 0) return null;
            return languageIndex >= 0 && languageIndex < row.Length && row[languageIndex] != null ? row[languageIndex] : null;
        }

        // The stand-in never downloads a source from a spreadsheet, so it keeps no such copy to delete.
        public void Delete_GoogleCache() { }
    }

    public static class LocalizationManager
    {
        const string SourceResource = "I2Languages";
        static List<LanguageSource> sources;

        static LocalizationManager() { EngineLoop.OnReset += () => sources = null; }

        public static List<LanguageSource> Sources
        {
            get { if (sources == null) UpdateSources(); return sources; }
        }

        public static void UpdateSources()
        {
            sources = new List<LanguageSource>();
            var source = LanguageSource.Load(SourceResource);
            if (source != null) sources.Add(source);
            else Debug.LogWarning("I2 Localization: no language source " + SourceResource + " in Resources");
        }

        static LanguageSource.Language Current
        {
            get
            {
                var all = Sources.SelectMany(s => s.languages).ToList();
                // The language is picked again on every read, by matching the system language name
                // as a prefix and otherwise taking the first language; the real manager keeps a
                // current language that the game can set.
                return all.FirstOrDefault(l => l.name != null && l.name.StartsWith(Application.systemLanguage.ToString(), StringComparison.Ordinal)) ?? all.FirstOrDefault();
            }
        }

        public static string CurrentLanguageCode => Current?.code ?? "";

        public static string GetLanguageCode(string language) =>
            Sources.SelectMany(s => s.languages).FirstOrDefault(l => l.name == language)?.code;

        // A term no source holds comes back as the term itself.
        public static string GetTermTranslation(string Term)
        {
            var current = Current;
            foreach (var s in Sources)
            {
                var found = s.Translate(Term, s.languages.FindIndex(l => l.name == current?.name));
                if (found != null) return found;
            }
            return Term;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term) => LocalizationManager.GetTermTranslation(Term);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TermsPopupAttribute : PropertyAttribute
    {
        public string Filter;
        public TermsPopupAttribute(string filter = null) { Filter = filter; }
    }
}
