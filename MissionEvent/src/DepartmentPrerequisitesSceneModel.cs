/// <summary>
/// Scene model for the prerequisites scene, carrying the hospital controller, department config,
/// validator and instance number that scene uses.
/// </summary>
public class DepartmentPrerequisitesSceneModel : SceneModel
{
	public HospitalMainViewController HospitalController;
	public DepartmentDataEntriesData CurrentDepartmentConfigData;
	public DepartmentPrerequisiteValidationLogic PrerequisiteValidator;
	public int DepartmentInstanceToCheck;

	public DepartmentPrerequisitesSceneModel()
	{
		sceneIndex = SceneIndexEnum.PrerequisitesScene;
	}
}
