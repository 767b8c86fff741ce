/*
 * Computes the cost, staff requirements, resource amounts and reputation reward of one research
 * node, scaled by the tree level of the node's topic, and forwards boost queries to a
 * LeveledGameBoost built from the node's boost id. The constructor looks up the node data and the
 * topic status once. Each getter then reads the topic's tree level again on every call, so results
 * follow level changes without rebuilding the object. Every scaled stat is the base plus a rounded
 * bonus, clamped to that stat's cap from ResearchTreeLevelManager. Up to the maximum tree level
 * the bonus uses only the capped multiplier; above it, a repeat multiplier is added once for each
 * level past the maximum.
 */
using UnityEngine;

/// <summary>
/// Works out the level-scaled costs, requirements and rewards for one research node from the tree
/// level of its topic.
/// </summary>
public class LeveledResearchNode
{
    /// <summary>
    /// Node configuration from the data map. TryGetValue writes into this field directly, so a
    /// failed lookup leaves it at its default.
    /// </summary>
    private ResearchNodesDataEntriesData _nodeData;
    /// <summary>
    /// Topic status whose treeLevel drives all scaling. It is held by reference, so level changes
    /// show up in later getter calls.
    /// </summary>
    private ResearchTopicStatus _nodeTopic;
    private LeveledGameBoost _gameBoost;

    /// <summary>
    /// The node id keys the node data, and the data's Topicid then keys the topic status.
    /// </summary>
    public LeveledResearchNode(string nodeId)
    {
        if (!Singleton<DataManager>.Instance.ResearchNodesDataMap.TryGetValue(nodeId, out _nodeData))
        {
            GameLog.LogError(string.Format("Coudln't find research node with id {0}", nodeId));
            return;
        }

        // When the topic is missing, CurrentLevel falls back to 0 and OnInfiniteScale throws.
        if (!ResearchTopicManager.Instance.ResearchTopicStatus.TryGetValue(_nodeData.Topicid, out _nodeTopic))
        {
            GameLog.LogError(string.Format("Topic {0} associated with node {1} couldn't be found.", _nodeData.Topicid, nodeId));
        }

        // Runs even when the node data is missing; in that case the early return above skips it
        // and _gameBoost stays null.
        _gameBoost = new LeveledGameBoost(_nodeData.Boostid);
    }

    #region Getters

    /// <summary>
    /// Reads the topic's level on every call rather than caching it, and reports 0 when there is no
    /// topic.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            if(_nodeTopic != null)
            {
                return _nodeTopic.treeLevel;
            }

            return 0;
        }
    }

    /// <summary>
    /// The comparison is strictly greater, so at exactly MaxTreeLevel the finite branch is used and
    /// the first repeat step comes at max + 1.
    /// </summary>
    public bool OnInfiniteScale
    {
        get
        {
            return _nodeTopic.treeLevel > ResearchTreeLevelManager.Instance.MaxTreeLevel;
        }
    }

    public TreeLevelScaleDataEntriesData TreeLevelScaleMap
    {
        get
        {
            // Levels at or below the maximum are looked up under their own number.
            if (CurrentLevel > ResearchTreeLevelManager.Instance.MaxTreeLevel)
            {
                // Every level above the maximum shares the scale row stored under key 9999.
                return Singleton<DataManager>.Instance.TreeLevelScaleDataMap[ResearchTreeLevelManager.LevelRepeatToken];
            }
            else
            {
                return Singleton<DataManager>.Instance.TreeLevelScaleDataMap[CurrentLevel];    
            }
        }
    }

    #endregion

    #region Helper methods to retrieve skill levels

    /// <summary>
    /// Returns one result per base entry, in the same order, so an empty base array gives an empty
    /// result.
    /// </summary>
    public int[] StaffEnergyRequired()
    {
        int arraySize = _nodeData.Staffenergyrequired.Length;
        int[] result = new int[arraySize];

        for (int i = 0; i < arraySize; i++)
        {
            float returnValue = 0;

            if (!this.OnInfiniteScale)
            {
                // The scaled value is a bonus added to the base, not a replacement. Example: a
                // base of 10 and a multiplier of 0.2 gives 10 + 2 = 12, limited by the cap.
                returnValue = _nodeData.Staffenergyrequired[i] * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.StaffEnergy, CurrentLevel);
            }
            else
            {
                returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.StaffEnergy, CurrentLevel);
                // On this branch the level is above the maximum, so the level difference is at
                // least 1. Example: base 10, capped multiplier 0.5, repeat 0.1 and level max + 3
                // give 10 × (0.5 + 0.3) = 8, so 18 before the cap.
                float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.StaffEnergy) * (CurrentLevel - ResearchTreeLevelManager.Instance.MaxTreeLevel);
                returnValue = _nodeData.Staffenergyrequired[i] * (returnValue + repInc);
            }

            // Only the bonus is rounded, so the base is kept exact. The cap is cast to int, which
            // drops any fraction.
            result[i] = Mathf.Min(_nodeData.Staffenergyrequired[i] + Constants.RoundToClosestInt(returnValue), (int)ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.StaffEnergy));
        }

        return result;
    }

    public int[] StaffSkillLevel()
    {
        int arraySize = _nodeData.Staffskilllevelrequired.Length;
        int[] result = new int[arraySize];

        for (int i = 0; i < arraySize; i++)
        {
            float returnValue = 0;

            if (!this.OnInfiniteScale)
            {
                // The element index selects the multiplier, repeat multiplier and cap for each
                // skill slot.
                returnValue = _nodeData.Staffskilllevelrequired[i] * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.StaffSkillLevel, CurrentLevel, i);
            }
            else
            {
                returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.StaffSkillLevel, CurrentLevel, i);
                float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.StaffSkillLevel, i) * (CurrentLevel - ResearchTreeLevelManager.Instance.MaxTreeLevel);
                returnValue = _nodeData.Staffskilllevelrequired[i] * (returnValue + repInc);
            }

            // The cap is chosen per slot as well, so each skill entry can stop at a different
            // ceiling. Example: a sum of 18 against a cap cast to 15 gives 15.
            result[i] = Mathf.Min(_nodeData.Staffskilllevelrequired[i] + Constants.RoundToClosestInt(returnValue), (int)ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.StaffSkillLevel, i));

        }

        return result;
    }

    /// <summary>
    /// Single-value form of the same formula with no slot index, so one multiplier, one repeat
    /// multiplier and one cap cover the whole cost.
    /// </summary>
    public int CurrencyCost()
    {
        float returnValue = 0;

        if (!this.OnInfiniteScale)
        {
            returnValue = _nodeData.Currencycost * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.CurrencyCost, CurrentLevel);
        }
        else
        {
            returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.CurrencyCost, CurrentLevel);
            float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.CurrencyCost) * (CurrentLevel - ResearchTreeLevelManager.Instance.MaxTreeLevel);
            // Past the maximum level: base × (capped multiplier + repeat multiplier × levels over
            // the maximum). Example: base 100, capped 1.0, repeat 0.1 and 2 levels over gives 100
            // × 1.2 = 120 added, so 220 before the cap.
            returnValue = _nodeData.Currencycost * (returnValue + repInc);
        }

        return Mathf.Min(_nodeData.Currencycost +  Constants.RoundToClosestInt(returnValue), (int)ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.CurrencyCost));
    }

    /// <summary>
    /// Uses the same per-slot scheme as StaffSkillLevel: index i picks each resource's multiplier,
    /// repeat multiplier and cap.
    /// </summary>
    public int[] ResourceAmountRequired()
    {
        int arraySize = _nodeData.Resourceamountrequired.Length;
        int[] result = new int[arraySize];

        for (int i = 0; i < arraySize; i++)
        {
            float returnValue = 0;

            if (!this.OnInfiniteScale)
            {
                returnValue = _nodeData.Resourceamountrequired[i] * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.ResourceAmountRequired, CurrentLevel, i);
            }
            else
            {
                returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.ResourceAmountRequired, CurrentLevel, i);
                float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.ResourceAmountRequired, i) * (CurrentLevel - ResearchTreeLevelManager.Instance.MaxTreeLevel);
                returnValue = _nodeData.Resourceamountrequired[i] * (returnValue + repInc);
            }
            result[i] = Mathf.Min(_nodeData.Resourceamountrequired[i] + Constants.RoundToClosestInt(returnValue), (int)ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.ResourceAmountRequired, i));
        }

        return result;
    }

    /// <summary>
    /// The reward uses the same base-plus-bonus formula as CurrencyCost and is clamped at the
    /// ReputationReward stat cap.
    /// </summary>
    public int ReputationReward()
    {
        float returnValue = 0;

        if (!this.OnInfiniteScale)
        {
            returnValue = _nodeData.Reputationreward * ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.ReputationReward, CurrentLevel);
        }
        else
        {
            returnValue = ResearchTreeLevelManager.Instance.GetCappedMultiplier(ResearchTreeScale.ReputationReward, CurrentLevel);
            float repInc = ResearchTreeLevelManager.Instance.GetRepeatMultiplier(ResearchTreeScale.ReputationReward) * (CurrentLevel - ResearchTreeLevelManager.Instance.MaxTreeLevel);
            returnValue = _nodeData.Reputationreward * (returnValue + repInc);
        }

        return Mathf.Min(_nodeData.Reputationreward + Constants.RoundToClosestInt(returnValue), (int)ResearchTreeLevelManager.Instance.GetStatCap(ResearchTreeScale.ReputationReward));
    }

    /// <summary>
    /// Passes the live tree level, so the boost scales with the topic in the same way as the other
    /// getters. The boost object itself is built once, in the constructor.
    /// </summary>
    public float GameBoostPercent()
    {
        return _gameBoost.GameBoostPercent(CurrentLevel);
    }

    /// <summary>
    /// Uses the same level source as GameBoostPercent, so boost percent and boost time are always
    /// worked out from the same level.
    /// </summary>
    public float GameBoostTime()
    {
        return _gameBoost.GameBoostTime(CurrentLevel);
    }

    #endregion

}
