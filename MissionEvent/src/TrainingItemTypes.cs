/// <summary>
/// The three training stats. The values index per-stat arrays (0 to 2), so Max stays last as the sentinel.
/// </summary>
public enum TrainingItemTypes
{
	Skill,
	Dedication,
	Empathy,
	Max
}
