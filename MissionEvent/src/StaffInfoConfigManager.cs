/*
 * Holds inspector-set colors and thresholds for showing staff rarity, unowned staff and energy
 * levels, and maps a staff rank to its rarity color.
 */
using UnityEngine;

public class StaffInfoConfigManager : Singleton<StaffInfoConfigManager> 
{
	[Header("Rarity Display Configuration")]
	public Color RarityNoneColor;
	public Color RaritySilverColor;
	public Color RarityGoldColor;

	[Header("Staff Not Owned Display Configuration")]
	public Color UnavailableStaffColor = new Color(0.0f, 0.0f, 0.0f, 0.785f);

	[Header("Energy Display Configuration")]
	public Color EnergyHighColor = Color.green;
	public Color EnergyMediumColor = Color.yellow;
	public Color EnergyLowColor = Color.red;

	/// <summary>
	/// Has no initializer, so it starts at zero unless set in the inspector.
	/// </summary>
	public float EnergyStateLowMinFactor;
	public float EnergyStateHighMinFactor = 0.66f;
	public float EnergyStateMedMinFactor = 0.33f;

	public Color EnergyEmptyForDepartment = Color.red;
	public Color EnergyFullForRegeneratorDepartment = Color.green;

	public Color GetColorForStaffRank(StaffRank staffRank)
	{
		switch (staffRank)
		{
		case StaffRank.NONE:	return RarityNoneColor;
		case StaffRank.SILVER:	return RaritySilverColor;
		// Reads the gold color through the singleton instance rather than this object's own field.
		case StaffRank.GOLD:	return Singleton<StaffInfoConfigManager>.Instance.RarityGoldColor;
		}
		// Any rank without a case above falls back to the none color.
		return RarityNoneColor;
	}
}
