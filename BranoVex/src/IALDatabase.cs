using System.Collections.Generic;

namespace BranoVex
{
    /// <summary>
    /// The strings of one language: entries (key, value, draft) and the versions of the groups
    /// they came in.
    /// </summary>
    internal interface IALDatabase
    {
        IEnumerable<string> GetEntryIDList();
        ALLanguageEntry EntryForKey(string key);
        void CreateOrUpdateEntry(string key, string value, string draft);
        IEnumerable<string> GetGroupNameList();
        int GetGroupVersion(string group);
        void CreateOrUpdateGroup(string group, int version);
    }
}
