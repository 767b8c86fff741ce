namespace BranoVex
{
    /// <summary>
    /// Lays out the data shipped with the app (app info and string stores) in the data directory.
    /// </summary>
    internal interface IALArchive
    {
        bool CreateFilesAndDirectories(string dataDir, string settingsFilePath, string settingsFileName, bool skipExistingDirectories);
        ALAppInfo LoadAppInfo(string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null);
        string GetDatabaseDir(string dataDir, string appId);
    }
}
