/*
 * Carries the rewards just claimed to the event reward pop-up scene. The list is kept by
 * reference, not copied.
 */
using System.Collections.Generic;


namespace MissionEvent
{
    public class EventRewardsPopUpModel : PopUpModel
    {
        public List<RuntimeEventReward> rewardsToGive { get; private set; }

        public EventRewardsPopUpModel(List<RuntimeEventReward> rewardsToGive)
        {
            this.popUpIndex = PopUpSceneIndex.EventRewardPopUpScene;
            this.rewardsToGive = rewardsToGive;
        }
    }
}
