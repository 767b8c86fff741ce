/// <summary>
/// Saved part shared by every mission the player holds in a list: its id, the staff slots (the
/// same array the staff slot UI edits; -1 or below is an empty slot) and the bonus factors the
/// chosen staff give.
/// </summary>
public class ProfileMissionDataBase
{
    public const int c_staffSlots = 3;

    public string id;
    public int[] staffIds = new int[c_staffSlots];
    public float totalStaffSkillBonusFactor;
    public float totalEmpathySkillBonusFactor;
}
