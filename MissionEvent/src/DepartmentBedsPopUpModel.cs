/// <summary>
/// Holds a department's object logic, configuration entries and limiter room for a popup.
/// </summary>
public class DepartmentBedsPopUpModel : PopUpModel
{
    public DepartmentObjectLogic CurrentDepartmentObjectLogic;
    public DepartmentDataEntriesData CurrentDepartmentConfigData;
    public CashLimiterRoom CurrentDepartmentLimiterLogic;
}
