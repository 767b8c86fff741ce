/*
 * Shows one milestone reward cell. Initialize copies the reward's state, resolves its sprite and
 * amount from the parsed reward type, and hands them to the reward helper. It then activates the
 * group of canvas configs that matches the state: not earned, earned but not claimed, or claimed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MissionEvent{
[ExecuteInEditMode]
  public class EventMilestoneRewardItem : MonoBehaviour
  {
    [SerializeField]
    private EventRewardState state;
    [SerializeField]
    private MissionRewardSpriteConfig rewardSpriteConfig;
    [SerializeField]
    private MissionRewardHelper rewardHelper;
    [SerializeField]
    private CanvasGroupConfig[] notEarnedState;
    [SerializeField]
    private CanvasGroupConfig[] earnedButNotClaimedState;
    [SerializeField]
    private CanvasGroupConfig[] alreadyClaimedState;

    public void Initialize(RuntimeEventReward reward)
    {
      // Cached here because UpdateVisualState reads the field, not the reward.
      this.state = reward.state;

      var rewardSprite = this.rewardSpriteConfig.GetSpriteForRewardType(Constants.ParseEnum<MissionRewardType>(reward.Missionrewardtype), reward.Missionrewardamount);

      var rewardType = Constants.ParseEnum<MissionRewardType>(reward.Missionrewardtype);

      // The amount string is parsed according to the reward type parsed just above.
      var rewardAmount = MissionManager.ParseRewardAmount(rewardType, reward.Missionrewardamount);

      var addToHospitalInventory = false;
      // Only campaign and insurance consumables are flagged for the hospital inventory when shown.
      if (rewardType == MissionRewardType.ConsumableCampaign || rewardType ==  MissionRewardType.ConsumableInsurance){
        addToHospitalInventory = true;
      }

      this.rewardHelper.showReward(rewardSprite, rewardAmount, addToHospitalInventory, false);

      this.UpdateVisualState();
    }

    /// <summary>
    /// Everything is force-hidden first, then only the current state's group is activated; a state
    /// outside the three cases leaves all groups hidden.
    /// </summary>
    private void UpdateVisualState(){
      this.HideAll();
      switch (this.state){
        case EventRewardState.NotEarned:
          this.SetConfigState(this.notEarnedState, this.state == EventRewardState.NotEarned);
          break;
        case EventRewardState.NotClaimed:
          this.SetConfigState(this.earnedButNotClaimedState, this.state == EventRewardState.NotClaimed);
          break;
        case EventRewardState.Claimed:
          this.SetConfigState(this.alreadyClaimedState, this.state == EventRewardState.Claimed);
          break;
      }
    }

    private void HideAll(){
      this.SetConfigState(this.notEarnedState, false, true);
      this.SetConfigState(this.earnedButNotClaimedState, false, true);
      this.SetConfigState(this.alreadyClaimedState, false, true);
    }

    /// <summary>
    /// Null or empty arrays do nothing. A non-forced hide skips items that are already active, so
    /// only a forced call (as in HideAll) turns active items off; showing always applies.
    /// </summary>
    private void SetConfigState(CanvasGroupConfig[] items, bool state, bool force = false){
      if (items == null || items.Length == 0)
        return;

      foreach (var item in items){
        if (item.IsActive && !state && !force)
          continue;

        item.SetActive(state);
      }
    }
  }

}
