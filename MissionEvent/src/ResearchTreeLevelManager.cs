/*
 * Loads research-tree data at startup and looks up per-level scale values in DataManager's
 * TreeLevelScaleDataMap. StartResearchData must run first: it sets MaxTreeLevel, which
 * GetCappedMultiplier uses to clamp levels, and it builds one LeveledResearchNode per research
 * node entry. Two sentinel keys, 9999 and 10000, address special rows that are not real levels.
 * The three getters share the same switch from a ResearchTreeScale to a row field, and the index i
 * selects an element for the array-valued fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResearchTreeLevelManager : Singleton<ResearchTreeLevelManager> {

	/// <summary>
	/// Key of the row read by GetRepeatMultiplier; it is skipped when computing MaxTreeLevel.
	/// </summary>
	public const int LevelRepeatToken = 9999;
	/// <summary>
	/// Key of the row read by GetStatCap; it is also skipped when computing MaxTreeLevel.
	/// </summary>
	public const int StatCapLevelToken = 10000;

	// Top Level Tree Level
	private int _maxTreeLevel = 0;
	public int MaxTreeLevel {
		get { return _maxTreeLevel; }
		private set { _maxTreeLevel = value; }
	}

	private Dictionary<string, LeveledResearchNode> _leveledResearchNodes = new Dictionary<string, LeveledResearchNode>();
	public Dictionary<string, LeveledResearchNode> LeveledResearchNodes { get { return _leveledResearchNodes; } }

	public void StartResearchData() {
		// Find highest possible tree level
		_maxTreeLevel = int.MinValue;
		foreach (TreeLevelScaleDataEntriesData entry in DataManager.Instance.TreeLevelScaleDataMap.Values) {
			if (entry.Treelevel != LevelRepeatToken && entry.Treelevel != StatCapLevelToken) {
				_maxTreeLevel = Mathf.Max(_maxTreeLevel, entry.Treelevel);
			}
		}

		foreach (ResearchNodesDataEntriesData entry in DataManager.Instance.ResearchNodesDataMap.Values) {
			// The dictionary is not cleared first, so a second call to StartResearchData throws on
			// the first Entryid already present.
			_leveledResearchNodes.Add(entry.Entryid, new LeveledResearchNode(entry.Entryid));
		}
	}

	public float GetCappedMultiplier(ResearchTreeScale scale, int CurrentLevel, int i = 0) {
		int _currentLevel = CurrentLevel;

		// Levels of zero or below return 0 without touching the table.
		if (_currentLevel <= 0) {
			return 0;
		}
		else if (_currentLevel > ResearchTreeLevelManager.Instance.MaxTreeLevel) {
			_currentLevel = ResearchTreeLevelManager.Instance.MaxTreeLevel;
		}

		switch (scale) {
			case ResearchTreeScale.StaffEnergy:
				// Every level from 1 to MaxTreeLevel needs its own row, or the dictionary lookup
				// throws.
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffenergy;
			case ResearchTreeScale.StaffSkillLevel:
				// For array fields, i must be a valid index into that level's array.
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffskilllevel[i];
			case ResearchTreeScale.CurrencyCost:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Currencycost;
			case ResearchTreeScale.ResourceAmountRequired:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Resourceamountrequired[i];
			case ResearchTreeScale.ReputationReward:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Reputationreward;
			case ResearchTreeScale.GameBoostPercent:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboostpercent[i];
			case ResearchTreeScale.GameBoostTime:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboosttime[i];
			default:
				// Scales without a case return 0.
				return 0;
		}
	}

	public float GetStatCap(ResearchTreeScale scale, int i = 0) {
		// Always reads the StatCapLevelToken row; no level argument is involved.
		int _currentLevel = StatCapLevelToken;

		switch (scale) {
			case ResearchTreeScale.StaffEnergy:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffenergy;
			case ResearchTreeScale.StaffSkillLevel:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffskilllevel[i];
			case ResearchTreeScale.CurrencyCost:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Currencycost;
			case ResearchTreeScale.ResourceAmountRequired:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Resourceamountrequired[i];
			case ResearchTreeScale.ReputationReward:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Reputationreward;
			case ResearchTreeScale.GameBoostPercent:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboostpercent[i];
			case ResearchTreeScale.GameBoostTime:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboosttime[i];
			default:
				return 0;
		}
	}

	public float GetRepeatMultiplier(ResearchTreeScale scale, int i = 0) {
		// Always reads the LevelRepeatToken row, so that row must exist in the map.
		int _currentLevel = LevelRepeatToken;

		switch (scale) {
			case ResearchTreeScale.StaffEnergy:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffenergy;
			case ResearchTreeScale.StaffSkillLevel:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Staffskilllevel[i];
			case ResearchTreeScale.CurrencyCost:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Currencycost;
			case ResearchTreeScale.ResourceAmountRequired:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Resourceamountrequired[i];
			case ResearchTreeScale.ReputationReward:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Reputationreward;
			case ResearchTreeScale.GameBoostPercent:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboostpercent[i];
			case ResearchTreeScale.GameBoostTime:
				return DataManager.Instance.TreeLevelScaleDataMap[_currentLevel].Gameboosttime[i];
			default:
				return 0;
		}
	}
}
