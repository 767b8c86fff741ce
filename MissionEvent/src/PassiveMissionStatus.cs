/// <summary>
/// Run-time state of one passive mission: its configuration, condition and narratives (null when
/// it has none).
/// </summary>
public class PassiveMissionStatus
{
    public string id;
    public PassiveMissionStates passiveMissionState;
    public PassiveMissionEntriesData passiveMissionData;
    public ConditionDataEntriesData passiveMissionCondition;
    public NarrativeDataEntriesData[] startNarratives;
    public NarrativeDataEntriesData[] endNarratives;
}
