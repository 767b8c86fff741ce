namespace BranoVex
{
    /// <summary>
    /// Opens, caches and persists one <see cref="IALDatabase"/> per language.
    /// </summary>
    internal interface IALDBFactory
    {
        void Clear();
        IALDatabase GetDatabaseForLanguage(string language, bool createIfNotExists, string dataDir);
        void PersistDatabaseForLanguage(string language, string dataDir);
        bool IsLanguageSupported(string language, string dataDir);
    }
}
