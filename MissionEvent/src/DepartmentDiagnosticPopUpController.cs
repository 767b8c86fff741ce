/*
 * Explains why a department is flagged in diagnostics and offers a trip to the store's departments
 * tab. Init picks one of two layouts depending on whether the hospital has spare room. With space,
 * the description comes from the department's logic type and last diagnostic warning, and the
 * accept button calls OnActionButton. Without space, a generic full-hospital text appears with a
 * single confirm button. Decline and close both log the same analytics element.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;


public class DepartmentDiagnosticPopUpController : PopUpController
{

    #region Serialized Data

    /// <summary>
    /// Filled in both layouts with the icon of the department's last diagnostic warning.
    /// </summary>
    [SerializeField]
    private Image _diagnosticIcon;
    #endregion

    #region Private Data
    private DepartmentDiagnosticPopUpModel _popUpModel;

    private const string c_infoTitleKey				= "DepartmentInfo/Diagnostic_Menu_Title";
	private const string c_infoAcceptButtonKey		= "DepartmentInfo/Diagnostic_Menu_Action_Button";
    private const string c_infoGenericAcceptButtonKey = "General/Message_Confirm";
    private const string c_infoCancelButtonKey		= "General/Message_Cancel";
	private const string c_patientGen_function_Key	= "DepartmentInfo/Diagnostic_Menu_PG_Function_Desc";
	private const string c_cashGen_function_Key		= "DepartmentInfo/Diagnostic_Menu_CG_Function_Desc";
	private const string c_cashGen_capacity_Key		= "DepartmentInfo/Diagnostic_Menu_CG_Capacity_Desc";
    private const string c_fullHospital_function_Key = "DepartmentInfo/Diagnostic_Full_Hospital_Generic_Desc";


    #endregion

    #region Base Class

    public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		_popUpModel = model as DepartmentDiagnosticPopUpModel;
		_titleText.text = ScriptLocalization.Get(c_infoTitleKey);
        // This check alone decides which layout is built.
        bool hasMoreSpaceInHospital = ProfileManager.Instance.LocalProfileData.HasMoreSpaceInHospital(0);
        if (hasMoreSpaceInHospital)
        {
            DepartmentLogicType departmentLogicType = _popUpModel.CurrentDepartmentConfigData.DEPARTMENTLOGICTYPE;
            _descriptionText.text = GetDiagnosticDescriptionForDepartment(departmentLogicType, _popUpModel.CurrentDepartmentObjectLogic.GetLastDiagnosticWarning());
            _diagnosticIcon.sprite = _popUpModel.CurrentDepartmentObjectLogic.GetLastDiagnosticWarningIcon();
            _buttonTextLabels[0].text = ScriptLocalization.Get(c_infoAcceptButtonKey);
            _buttonTextLabels[1].text = ScriptLocalization.Get(c_infoCancelButtonKey);
            // Only this branch assigns the accept action.
            _onAcceptAction = OnActionButton;
        }
		else
        {
            // Full hospital: only the first button stays visible, and no accept action is assigned
            // here.
            _descriptionText.text = ScriptLocalization.Get(c_fullHospital_function_Key);
            _diagnosticIcon.sprite = _popUpModel.CurrentDepartmentObjectLogic.GetLastDiagnosticWarningIcon();
            _buttonTextLabels[0].text = ScriptLocalization.Get(c_infoGenericAcceptButtonKey);
            _buttonObjects[0].SetActive(true);
            _buttonObjects[1].SetActive(false);
        }
        // Decline plays the cancel sound, logs and closes the popup; the close action only logs,
        // using the same element id.
        _onDeclineAction = () =>
        {
            AudioManager.Instance.PlaySFX(AudioEventsType.ButtonCancel);
            AnalyticsManager.Instance.UiElement("DPDG_001");
            PopUpManager.Instance.CloseCurrentPopUp();
        };
        _onCloseAction = () =>
        {
            AnalyticsManager.Instance.UiElement("DPDG_001");
        };
    }
    #endregion

    #region Internal Logic

    /// <summary>
    /// Picks a localization key from the department type and the warning, then inserts the
    /// department's coloured name into the {0} slot. For example, a CashGenerator with warning None
    /// gets the capacity text, and with Function it gets the function text. A PatientGenerator uses
    /// its function text for both Function and None. Any other combination leaves the key as
    /// string.Empty.
    /// </summary>
    private string GetDiagnosticDescriptionForDepartment(DepartmentLogicType departmentLogicType, RoomDiagnosticWarning currentWarning)
	{
		string departmentDescription = string.Empty;
		if (departmentLogicType == DepartmentLogicType.PatientGenerator)
		{
			if (currentWarning== RoomDiagnosticWarning.Function|| currentWarning == RoomDiagnosticWarning.None)
			{
				departmentDescription = c_patientGen_function_Key;
			}
		}
		else if (departmentLogicType == DepartmentLogicType.CashGenerator)
		{
			if (currentWarning == RoomDiagnosticWarning.None)
			{
				departmentDescription = c_cashGen_capacity_Key;
			}
			else if (currentWarning == RoomDiagnosticWarning.Function)
			{
				departmentDescription = c_cashGen_function_Key;
			}
		}

		// The colour prefix depends on the logic type and is closed by the literal </color>, so
		// the name appears in the department's colour.
		string departmentVariableText = Constants.GetColorForDepartmentVariableInfo(departmentLogicType ) + ScriptLocalization.Get(_popUpModel.CurrentDepartmentConfigData.Namelocalizedkey) + "</color>";
		string description = string.Format(ScriptLocalization.Get(departmentDescription), departmentVariableText);
		return description;
	}
	#endregion

	#region Public API

	public void OnActionButton()
	{
		// This popup is not closed here; the store scene is added with the departments tab
		// selected and the hospital controller taken from the model.
		StoreSceneModel sModel = new StoreSceneModel();
		sModel.hospitalController = _popUpModel.sceneController;
		sModel.storeInitTab = StoreTabsType.Departments;
        StartCoroutine(SceneTransitionManager.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, sModel, true));
        AnalyticsManager.Instance.UiElement("DPDG_002");
	}
	#endregion
}
