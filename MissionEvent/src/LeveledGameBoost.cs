/*
 * Looks up one boost's data by id at construction, then turns a research-tree level into a capped
 * boost percent; the duration ignores the level.
 */
using UnityEngine;

public class LeveledGameBoost
{
    private GameBoostsDataEntriesData _boostData;

    public LeveledGameBoost(string boostId)
    {
        // On a missed id the error is logged and _boostData keeps its default.
        if (!Singleton<DataManager>.Instance.BoostsDataMap.TryGetValue(boostId, out _boostData))
        {
            GameLog.LogError(string.Format("Coudln't find game boost with id {0}", boostId));
            return;
        }
    }

    public float GameBoostPercent(int level)
    {
        GameBoostType boostType = _boostData.GAMEBOOSTTYPE;
        float returnValue = 0;

        // Levels above MaxTreeLevel add a linear per-level repeat term.
        bool onInfiniteScale = level > ResearchTreeLevelManager.Instance.MaxTreeLevel;

        if (!onInfiniteScale)
        {
            returnValue = _boostData.Effectmultiplier * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.GameBoostPercent, level, (int)boostType);
        }
        else
        {
            returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.GameBoostPercent, level, (int)boostType);
            // Example: MaxTreeLevel 10, level 13 adds three repeat multipliers.
            float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.GameBoostPercent, (int)boostType) * (level - ResearchTreeLevelManager.Instance.MaxTreeLevel);
            returnValue = _boostData.Effectmultiplier * (returnValue + repInc);
        }

 
        // The base Effectmultiplier is added again before capping: multiplier 0.1 and scaled value
        // 0.2 give min(0.3, stat cap).
        return Mathf.Min(_boostData.Effectmultiplier + returnValue, ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.GameBoostPercent, (int)boostType));
    }

    public float GameBoostTime(int level)
    {
        // Timespan is returned unchanged at every level.
        return _boostData.Timespan;
    }
}
