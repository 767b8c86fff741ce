/// <summary>
/// Saved state of a main mission in the list (or hidden and counting). For Local objectives
/// initialAmount is the counted value when the mission was taken, and progress is measured from it.
/// </summary>
public class ProfileActiveMissionData : ProfileMissionDataBase
{
    public int initialAmount;
    public int objectiveProgress;
    public int narrativeShowCount;

    public ProfileActiveMissionData()
    {
        for (int i = 0; i < staffIds.Length; i++) { staffIds[i] = -1; }
    }
}
