/// <summary>
/// Saved state of a passive mission in the list: the room it runs in and when it started (ticks of
/// the game's current time; 0 while not started).
/// </summary>
public class ProfileProcessingPassiveMissionData : ProfileMissionDataBase
{
    public int wingId;
    public int roomNumber = -1;
    public long startTimeTicks;

    public ProfileProcessingPassiveMissionData()
    {
        for (int i = 0; i < staffIds.Length; i++) { staffIds[i] = -1; }
    }
}
