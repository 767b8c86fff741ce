/// <summary>
/// Saved state of one mission by id: its state, how many times it has repeated and when it may
/// come back (ticks; 0 when it does not repeat).
/// </summary>
public class ProfileMissionData
{
    public MissionStates missionState;
    public int repeatTimes;
    public long nextTimeToRepeatTicks;
}
