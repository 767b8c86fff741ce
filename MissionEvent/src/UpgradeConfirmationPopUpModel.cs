/// <summary>
/// Department objects, profile and config data, container and scene controller for an upgrade
/// confirmation pop-up.
/// </summary>
public class UpgradeConfirmationPopUpModel : PopUpModel
{
    public DepartmentObjectLogic CurrentDepartmentObjectLogic;
    public ProfileDepartmentData CurrentDepartmentData;
    public DepartmentDataEntriesData CurrentDepartmentConfigData;
    public DepartmentContainerLogic CurrentDepartmentContainer;
    public HospitalMainViewController SceneController;
}
