/*
 * Holds one boost's saved id, start time and level, and derives from them its end time, remaining
 * time and validity against the TimeManager clock in UTC. Duration and effect come from the
 * boost's DataManager entry, or from a LeveledGameBoost when one has been created. A start time of
 * long.MaxValue marks a boost that has not begun: start and end both become DateTime.MaxValue, so
 * it is neither started nor expired and IsValid stays false.
 */
using System;

#pragma warning disable 0649

public class ProfileGameBoostStatus
{
    public string boostId;
    public long startTime;
    public int level;
}

public class GameBoostStatus : ProfileGameBoostStatus
{
    public GameBoostsDataEntriesData boostData { get; set; }

    private LeveledGameBoost byLevelDataCalculator { get; set; }
    
    public long endTimeTs { get { return endTime.ToFileTimeUtc(); } }
    /// <summary>
    /// localTimeSpan is added as minutes: a boost started at 12:00 UTC with a span of 30 ends at
    /// 12:30.
    /// </summary>
    public DateTime endTime { get { return startTime == long.MaxValue ? DateTime.MaxValue : DateTime.FromFileTimeUtc(startTime).AddMinutes(localTimeSpan); } }
    public DateTime startTimeDt { get { return startTime == long.MaxValue ? DateTime.MaxValue : DateTime.FromFileTimeUtc(startTime); } }
    public long timeRemainingSecs { get { return (long)timeRemaining.TotalSeconds; } }
    public TimeSpan timeRemaining { get { return endTime - Singleton<TimeManager>.Instance.CurrentTime.ToUniversalTime(); } }
    public bool HasStarted { get { return startTimeDt <= Singleton<TimeManager>.Instance.CurrentTime.ToUniversalTime(); } }
    public bool HasExpired { get { return endTime < Singleton<TimeManager>.Instance.CurrentTime.ToUniversalTime(); } }
    public bool IsValid { get { return !string.IsNullOrEmpty(boostId) && HasStarted && !HasExpired; } }
    /// <summary>
    /// Whenever the calculator exists, its value replaces the entry's Timespan, whatever the level.
    /// </summary>
    public float localTimeSpan { get { return (byLevelDataCalculator == null) ? boostData.Timespan : byLevelDataCalculator.GameBoostTime(level); } } 
    public float localEffectMultiplier { get { return (byLevelDataCalculator == null) ? boostData.Effectmultiplier : byLevelDataCalculator.GameBoostPercent(level); } } 

    public GameBoostStatus(ProfileGameBoostStatus gameBoostStatus)
    {
        boostId = gameBoostStatus.boostId;
        startTime = gameBoostStatus.startTime;
        level = gameBoostStatus.level;
        // An empty id skips the lookup, so boostData stays null, the error is logged and no
        // calculator is made.
        if (!string.IsNullOrEmpty(boostId))
        {
            boostData = Singleton<DataManager>.Instance.BoostsDataMap.TryGetValueWithDefaultReturn(boostId, null);
        }

        if (boostData == null)
        {
            GameLog.LogError($"Unable to fetch info from boostId[{boostId}]: {boostData != null}");
            return;
        }

        // Saved boosts at level 0 or below keep the flat entry values.
        if (level > 0)
        {
            byLevelDataCalculator = new LeveledGameBoost(boostId);
        }
    }

    public GameBoostStatus(string boostId, int level)
    {
        this.boostId = boostId;
        startTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
        this.level = level;
        boostData = Singleton<DataManager>.Instance.BoostsDataMap.TryGetValueWithDefaultReturn(boostId, null);
        if (boostData == null)
        {
            GameLog.LogError($"Unable to fetch info from boostId[{boostId}]: {boostData != null}");
            return;
        }

        // Unlike the profile constructor, this one creates the calculator for any level once the
        // entry is found.
        byLevelDataCalculator = new LeveledGameBoost(boostId);
    }

    public void InitializeLevelCalculator()
    {
        byLevelDataCalculator = new LeveledGameBoost(boostId);
    }
}
