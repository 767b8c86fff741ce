// Stand-in for the Fabric Crashlytics crash reporter: logs, keys and the user id are recorded in memory; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> Logs = new List<string>();
        public static readonly Dictionary<string, string> Keys = new Dictionary<string, string>();
        public static string UserIdentifier { get; private set; }

        static Crashlytics() { EngineLoop.OnReset += () => { Logs.Clear(); Keys.Clear(); UserIdentifier = null; }; }

        public static void Log(string message) => Logs.Add(message);
        public static void SetKeyValue(string key, string value) => Keys[key] = value;
        public static void SetUserIdentifier(string identifier) => UserIdentifier = identifier;
    }
}
