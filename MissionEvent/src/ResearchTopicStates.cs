/// <summary>
/// State of a research topic, kept in the profile.
/// </summary>
public enum ResearchTopicStates
{
	Dormant,
	InList,
	Processing,
	Completed
}
