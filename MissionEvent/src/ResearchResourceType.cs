/// <summary>
/// Research resources. Values 0 to MAX-1 index the cost, icon and label arrays; None lies outside that range.
/// </summary>
public enum ResearchResourceType
{
	None = -1,
	Bloodbag,
	Stethoscope,
	Vaccine,
	MAX
}
