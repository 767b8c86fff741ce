/*
 * Holds settings for an operation scene: entry id, mission type, difficulty, reputation, tools to
 * hide on the HUD, a forced QTE id, required operations and unlocked reward data. The constructor
 * sets sceneIndex to OperationScene.
 */
using System.Collections.Generic;

public class OperationMainViewModel : SceneModel
{
	public string operationEntryId;

	public AnalyticsManager.MissionTypeIdentifier missionTypeIdentifier;

	public List<OperationToolEntries> toolsToDeactivateOnHud = new List<OperationToolEntries>();
	
	public string forcedQte          			= string.Empty;
	
	public int difficulty            			= 0;
	
	public int reputation            			= 0;
	
	public OperationTypes operationType;

	public string[] requiredOperationsID;

	public string[] requiredOperationsDescriptions;
	
	public bool isGrindingSurgery    			= false;

	public bool needsStaffEnergy;
	
	public string[] unlockedRewardsImgPath;
	
	public string[] unlockedRewardsImgBundles;
	
	public string[] unlockedRewardsDescLocKey;

	public string[] unlockedContentType;

	public OperationMainViewModel()
	{
		sceneIndex = SceneIndexEnum.OperationScene;
	}
}
