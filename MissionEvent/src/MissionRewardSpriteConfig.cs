/*
 * Asset that maps mission rewards to art. Sprites for most reward types are picked by enum
 * position. Training-card rewards are looked up in the training config and take a sprite by
 * training type, and prefabs are found by reward ID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Assets/Configs/MissionRewardSpriteConfig", fileName = "NewMissionRewardSpriteConfig")]
public class MissionRewardSpriteConfig : ScriptableObject
{
    [SerializeField]
    [Tooltip("Image order from MissionRewardType: SoftCurrency, Reputation, etc. Training cards are handled separately")]
    private List<Sprite> _missionRewardImageGroup = new List<Sprite>();

    [SerializeField]
    [Tooltip("Image order from TrainingItemTypes: Skill, Dedication, Empathy.")]
    private List<Sprite> _missionRewardTrainingImageGroup = new List<Sprite>();

    [SerializeField]
    private List<MissionPrefabObjectReward> _missionRewardPrefabsObjectsGroup = new List<MissionPrefabObjectReward>();
    
    /// <summary>
    /// For training cards, amount holds the training entry key, not a quantity; that entry's
    /// TRAININGITEMTYPES value indexes the training sprite list.
    /// </summary>
    public Sprite GetSpriteForRewardType(MissionRewardType type, string amount)
    {
        switch(type)
        {
            case MissionRewardType.TrainingCardEntry:
            {
                TrainingCardEntriesData trainingConfigData;

                if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(amount, out trainingConfigData))
                {
                    return _missionRewardTrainingImageGroup[(int)trainingConfigData.TRAININGITEMTYPES];
                }
                else
                {
                    GameLog.LogError("[MissionRewardSpriteConfig] GetSpriteForRewardType: could not find training config for " + amount);
                    return null;
                }
            }

            case MissionRewardType.Max:
                return null;

           default:
           {
                // The enum value is the list index, so the list order must follow
                // MissionRewardType; a value past the list end, such as 5 with three sprites,
                // gives null.
                if ((int)type < _missionRewardImageGroup.Count)
                    return _missionRewardImageGroup[(int)type];
           }
           break;
        }

        return null;
    }

    public GameObject GetPrefabForRewardId(string id)
    {
        // The first entry with a matching ID wins; no match gives null.
        var prefabObject = _missionRewardPrefabsObjectsGroup.Find(x => x.rewardId == id);

        if (prefabObject != null)
            return prefabObject.prefab;

        return null;
    }

    [System.Serializable]
    public class MissionPrefabObjectReward
    {
        public string rewardId;
        public GameObject prefab;
    }
}
