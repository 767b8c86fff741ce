/*
 * Shows the rewards of an EventRewardsPopUpModel one at a time through MissionCompleteScreenLogic,
 * moving _rewardIdx forward after each one. The continue callback shows the next reward or closes
 * the pop-up after the last one. A forced close also moves to the next reward while any remain.
 */
using UnityEngine;


namespace MissionEvent
{
	public class EventRewardsPopUpController : PopUpController
	{
		[SerializeField] private MissionCompleteScreenLogic _missionCompleteScreenLogic;
		[SerializeField] private MissionRewardSpriteConfig _rewardSpriteConfig;

		private EventRewardsPopUpModel _popUpModel;
		/// <summary>
		/// Index of the next reward to show. It starts at 0 and goes up only after a reward has
		/// been displayed.
		/// </summary>
		private int _rewardIdx;

		public override void Init(PopUpModel model)
		{
			this.popUpIndex = model.popUpIndex;
			// The model must be an EventRewardsPopUpModel; with any other type the cast yields
			// null.
			_popUpModel = model as EventRewardsPopUpModel;

			// While rewards remain, a forced close shows the next one instead of ending the
			// sequence.
			_onForceCloseAction = () =>
			{
				if (_popUpModel.rewardsToGive.Count > _rewardIdx)
				{
					SetNextReward();
				}
			};

			SetNextReward();
		}

		public void SetNextReward()
		{
			if (_popUpModel.rewardsToGive.Count > _rewardIdx)
			{
				var reward = _popUpModel.rewardsToGive[_rewardIdx];
				var rewardType = Constants.ParseEnum<MissionRewardType>(reward.Missionrewardtype);
				var rewardAmount = MissionManager.ParseRewardAmount(rewardType, reward.Missionrewardamount);
				// A prefab registered for the reward id takes priority. Without one, a sprite
				// chosen by reward type and amount is used.
				var prefab = _rewardSpriteConfig.GetPrefabForRewardId(reward.Id);
				// The value "NONE" means no description and is replaced by an empty string.
				var description = !"NONE".Equals(reward.Descriptionid) ? reward.Descriptionid : string.Empty;

				if (null != prefab)
				{
					// The last argument is false only for DepartmentUnlock rewards.
					_missionCompleteScreenLogic.ShowPrize(reward.Titleid, null, description, prefab, () => OnContinueAction(), rewardAmount, (rewardType != MissionRewardType.DepartmentUnlock));
				}
				else
				{
					_missionCompleteScreenLogic.ShowPrize(reward.Titleid, null, description, _rewardSpriteConfig.GetSpriteForRewardType(rewardType, reward.Missionrewardamount), () => OnContinueAction(), rewardAmount, (rewardType != MissionRewardType.DepartmentUnlock));
				}

				_rewardIdx++;
			}
			else
			{
				GameLog.LogError("No more rewards for event rewards screen!");
			}
		}

		private void OnContinueAction()
		{
			if (_popUpModel.rewardsToGive.Count > _rewardIdx)
			{
				SetNextReward();
			}
			else
			{
				Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
			}
		}
	}
}
