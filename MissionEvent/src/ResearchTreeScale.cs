/// <summary>
/// Column of the tree level scale table that a leveled value reads.
/// </summary>
public enum ResearchTreeScale
{
	StaffEnergy,
	StaffSkillLevel,
	CurrencyCost,
	ResourceAmountRequired,
	ReputationReward,
	GameBoostPercent,
	GameBoostTime
}
