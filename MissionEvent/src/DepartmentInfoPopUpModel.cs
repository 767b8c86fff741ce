/// <summary>
/// Carries the department profile data, config entry, logic object and hospital controller into the
/// info popup.
/// </summary>
public class DepartmentInfoPopUpModel : PopUpModel
{
	public ProfileDepartmentData CurrentDepartmentData;
	public DepartmentDataEntriesData CurrentDepartmentConfigData;
	public DepartmentObjectLogic CurrentDepartmentObjectLogic;
	public HospitalMainViewController HospitalController;
}
