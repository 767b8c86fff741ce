/*
 * Wraps one tier reward's static data with a mutable state field, copying the event id, id, title,
 * description, score, and reward type and amount from the given entry.
 */
namespace MissionEvent
{
	public class RuntimeEventReward : EventRewardsByTierDataEntriesData
	{
		public EventRewardState state;

		public RuntimeEventReward(EventRewardsByTierDataEntriesData data)
		{
			base.Eventid = data.Eventid;
			base.Id = data.Id;
			base.Titleid = data.Titleid;
			base.Descriptionid = data.Descriptionid;
			base.Score = data.Score;
			base.Missionrewardtype = data.Missionrewardtype;
			base.Missionrewardamount = data.Missionrewardamount;
		}
	}
}
