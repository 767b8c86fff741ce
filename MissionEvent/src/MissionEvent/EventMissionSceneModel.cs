/*
 * Carries the event, department and mission ids used to open the event mission scene, and fixes
 * the scene index to EventMissionScene.
 */
using UnityEngine;

namespace MissionEvent
{
	public class EventMissionSceneModel : SceneModel
	{
		public string eventId;

		public string departmentId;

		public string missionId;

		public EventMissionSceneModel(string eventId, string departmentId, string missionId)
		{
			this.eventId = eventId;
			this.departmentId = departmentId;
			this.missionId = missionId;
			sceneIndex = SceneIndexEnum.EventMissionScene;
		}
	}
}
