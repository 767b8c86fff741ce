/*
 * Carries the data a mission narrative scene is opened with, and the constructor marks the model
 * with the mission narrative scene index.
 */
using UnityEngine;

public class MissionNarrativeSceneModel : SceneModel {
	public NarrativeDataEntriesData[] narrativeDataArray; 
	public CallToActionType callToActionType;
	public MissionDataEntriesData missionEntryData;
	public PassiveMissionEntriesData passiveMissionEntryData;
	public string missionId;
	/// <summary>
	/// Starts as an empty string, not null.
	/// </summary>
	public string episodeSnippetId = string.Empty;
	public bool isStartNarrative;
	public bool useCallToAction;

	public MissionNarrativeSceneModel () {
		sceneIndex = SceneIndexEnum.MissionNarrativeScene;
	}

}
