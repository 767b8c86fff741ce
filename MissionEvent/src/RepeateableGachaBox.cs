/// <summary>
/// Whether a gacha box keeps selling its last entry once its progression has passed every entry,
/// instead of leaving the store. Stored in the data as the number.
/// </summary>
public enum RepeateableGachaBox
{
	NO,
	YES
}
