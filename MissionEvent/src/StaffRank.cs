/// <summary>
/// Staff rarity, lowest first. The name is part of the training bundle ids and the value indexes the card prefabs.
/// </summary>
public enum StaffRank
{
	NONE,
	SILVER,
	GOLD
}
