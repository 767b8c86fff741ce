/*
 * Supplies the engine side of the SDK configuration: a settings dictionary, a delegate table keyed
 * by delegate type, the shared log printer, device info and the persistent data path. The
 * ZallezoUseMemDB setting, compared with "true" ignoring case on each call, picks between the
 * in-memory archive and factory and the SQLite ones. Because both factory methods read the setting
 * the same way, they agree as long as the setting is unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BranoVex.Unity
{
    /// <summary>
    /// Configuration of the SDK core on the engine: the settings given to the Zallezo component,
    /// the delegates it sets, and the string stores: SQLite files from the settings archive, or
    /// in-memory databases from Resources when "ZallezoUseMemDB" is "true".
    /// </summary>
    internal class ALConfigUnity : IALConfig
    {
        internal delegate void ExecuteOnMainthreadDelegateType(Action action);

        internal const string SETTING_USE_MEMDB = "ZallezoUseMemDB";

        /// <summary>
        /// Static, so every config instance hands out the same printer.
        /// </summary>
        internal static IALLogPrinter alLogPrinter = new ALLogPrinterUnity();

        private readonly Dictionary<string, string> settings;
        private readonly Dictionary<Type, Delegate> delegates = new Dictionary<Type, Delegate>();
        private readonly ALDeviceUtilUnity deviceUtil = new ALDeviceUtilUnity();

        internal ALConfigUnity(Dictionary<string, string> settings)
        {
            // The dictionary is kept by reference; a null one acts as an empty set, so GetSetting
            // returns null for every name.
            this.settings = settings ?? new Dictionary<string, string>();
        }

        public void SetDelegate<T>(T d) where T : Delegate
        {
            lock (delegates)
            {
                // Keyed by the static type T: a later Set with the same type replaces the earlier
                // one, and Get finds it only when asked with that exact type.
                delegates[typeof(T)] = d;
            }
        }

        public T GetDelegate<T>() where T : Delegate
        {
            Delegate d;
            lock (delegates)
            {
                return delegates.TryGetValue(typeof(T), out d) ? (T)d : null;
            }
        }

        public string GetSetting(string name)
        {
            string value;
            return settings.TryGetValue(name, out value) ? value : null;
        }

        public IALLogPrinter ALLogPrinter
        {
            get { return alLogPrinter; }
        }

        public ALDeviceUtilUnity ALDeviceUtil
        {
            get { return deviceUtil; }
        }

        public string DataDir
        {
            get { return Application.persistentDataPath; }
        }

        private bool UseMemDB
        {
            get { return "true".Equals(GetSetting(SETTING_USE_MEMDB), StringComparison.OrdinalIgnoreCase); }
        }

        public IALArchive CreateArchive()
        {
            return UseMemDB ? (IALArchive)new ALArchiveUnityMemDB() : new ALArchiveUnity();
        }

        public IALDBFactory CreateDBFactory()
        {
            return UseMemDB ? (IALDBFactory)new ALDBFactoryMem() : new ALDBFactorySQLite();
        }
    }
}
