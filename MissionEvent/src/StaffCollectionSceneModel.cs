/// <summary>
/// Scene model that hands the hospital controller to the staff collection scene.
/// </summary>
public class StaffCollectionSceneModel : SceneModel
{
	public HospitalMainViewController hospitalController 			= null;
	
	public StaffCollectionSceneModel() : base()
	{
		sceneIndex = SceneIndexEnum.StaffCollectionScene;
	}
}
