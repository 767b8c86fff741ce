using System;
using BranoVex.Unity;

namespace BranoVex
{
    /// <summary>
    /// What the platform gives the SDK core: the settings, the delegates that reach HTTP, the screen
    /// and the main thread, the log printer, the data directory and the string stores to use.
    /// </summary>
    internal interface IALConfig
    {
        void SetDelegate<T>(T d) where T : Delegate;
        T GetDelegate<T>() where T : Delegate;
        string GetSetting(string name);
        IALLogPrinter ALLogPrinter { get; }
        ALDeviceUtilUnity ALDeviceUtil { get; }
        string DataDir { get; }
        IALArchive CreateArchive();
        IALDBFactory CreateDBFactory();
    }
}
