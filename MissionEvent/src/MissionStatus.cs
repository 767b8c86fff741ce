using System;

/// <summary>
/// Run-time state of one main mission: its configuration, condition and narratives (null when the
/// mission has none) and the saved state, repeat count and next repeat time.
/// </summary>
public class MissionStatus
{
    public string id;
    public MissionStates missionState;
    public MissionDataEntriesData missionData;
    public ConditionDataEntriesData missionCondition;
    public NarrativeDataEntriesData[] missionNarratives;
    public NarrativeDataEntriesData[] missionEndNarratives;
    public bool hasShowNarrative;
    public int repeatTimes;
    public DateTime nextTimeToRepeat;
}
