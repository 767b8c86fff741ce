/// <summary>
/// Carries the expansion room and the main view controller into the prerequisites scene, so accept
/// and back actions can reach them.
/// </summary>
public class HospitalFloorPrerequisitesSceneModel : DepartmentPrerequisitesSceneModel
{
	private HospitalMainViewController _controller;
	private ExpansionFloorRoom _roomBehavior;

	public HospitalFloorPrerequisitesSceneModel(ExpansionFloorRoom roomBehavior, HospitalMainViewController controller)
	{
		sceneIndex = SceneIndexEnum.FloorExpansionPrerequisitesScene;
		_roomBehavior = roomBehavior;
		_controller = controller;
	}

	public HospitalMainViewController Controller
	{
		get { return _controller; }
	}

	public ExpansionFloorRoom RoomBehavior
	{
		get { return _roomBehavior; }
	}
}
