/// <summary>
/// Keys of the rate-us settings table; stored in the data as the number.
/// </summary>
public enum RateUsConfigurationId
{
	MinPlayerLevelRequired,
	MissionCompletedRequired
}
