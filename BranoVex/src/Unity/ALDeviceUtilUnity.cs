using System;
using UnityEngine;

namespace BranoVex.Unity
{
    /// <summary>
    /// Facts about the device and the app, read from the engine.
    /// </summary>
    internal class ALDeviceUtilUnity
    {
        public string DeviceModel { get { return SystemInfo.deviceModel; } }
        public string OperatingSystem { get { return SystemInfo.operatingSystem; } }
        public RuntimePlatform Platform { get { return Application.platform; } }
        public bool Genuine { get { return Application.genuine; } }
        public string BundleIdentifier { get { return Application.identifier; } }
        public string BundleVersion { get { return Application.version; } }
        public string Did { get { return SystemInfo.deviceUniqueIdentifier; } }

        /// <summary>
        /// Finds a loaded type by its full or simple name, or null when no assembly has it.
        /// </summary>
        internal static Type GetTypeFromString(string name)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
                try
                {
                    foreach (Type candidate in assembly.GetTypes())
                    {
                        if (candidate.Name == name)
                        {
                            return candidate;
                        }
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {
                }
            }
            return null;
        }
    }
}
