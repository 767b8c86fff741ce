/// <summary>
/// Scene model for the staff info scene, carrying the chosen staff id and controllers.
/// </summary>
public class StaffMoreInfoSceneModel : SceneModel
{
	public int staffId;
	public StaffCollectionController collectionController 			= null;
	public HospitalMainViewController hospitalController			= null;
	
	public StaffMoreInfoSceneModel() : base()
	{
		sceneIndex = SceneIndexEnum.StaffInfoScene;
	}
}
