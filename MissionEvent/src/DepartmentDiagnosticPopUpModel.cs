/// <summary>
/// Carries the department profile data, config entry, logic object and hospital controller into the
/// diagnostic popup.
/// </summary>
public class DepartmentDiagnosticPopUpModel : PopUpModel
{
    public ProfileDepartmentData CurrentDepartmentData;
	public DepartmentDataEntriesData CurrentDepartmentConfigData;
	public DepartmentObjectLogic CurrentDepartmentObjectLogic;
	public HospitalMainViewController sceneController;
}
