/// <summary>
/// State of a research tree node, kept in the profile. The reward node after a branch end takes
/// PriceRewardAvailable or PriceCompleted, which are the tree item's LastNodeLocked and LastNodeAvailable.
/// </summary>
public enum ResearchNodeStates
{
	Dormant,
	InList,
	Processing,
	CompletedWaitPrize,
	Completed,
	LockedByPath,
	LastNodeAvailable,
	LastNodeLocked,
	PriceCompleted = LastNodeAvailable,
	PriceRewardAvailable = LastNodeLocked
}
