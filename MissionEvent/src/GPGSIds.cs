/// <summary>
/// Holds six achievement identifier strings as compile-time constants; C# copies const values into
/// each place that uses them, so other assemblies that read them must be rebuilt after a value
/// changes.
/// </summary>
public static class GPGSIds
{
    public const string achievement_made_the_news = "<ACHIEVEMENT_ID_MADE_THE_NEWS>";
    public const string achievement_time_for_coffee = "<ACHIEVEMENT_ID_TIME_FOR_COFFEE>";
    public const string achievement_lived_to_tell_the_tale = "<ACHIEVEMENT_ID_LIVED_TO_TELL_THE_TALE>";
    public const string achievement_full_house = "<ACHIEVEMENT_ID_FULL_HOUSE>";
    public const string achievement_wooden_suit = "<ACHIEVEMENT_ID_WOODEN_SUIT>";
    public const string achievement_open_for_business = "<ACHIEVEMENT_ID_OPEN_FOR_BUSINESS>";
}
