/*
 * Shows a success or failed marker for the staff and department requirements, and can hide the
 * whole department part.
 */
using UnityEngine;

public class MissionRequirementsController : MonoBehaviour
{
    [SerializeField]
    private GameObject _staffRequirementSuccess;
    [SerializeField]
    private GameObject _departmentRequirementSuccess;
    [SerializeField]
    private GameObject _staffRequirementFailed;
    [SerializeField]
    private GameObject _departmentRequirementFailed;
    [SerializeField]
    private GameObject _departmentIcon;

    public void Initialize(bool staffFulfilled, bool departmentFulfilled, bool useDepartment = true)
    {
        _staffRequirementSuccess.SetActive(staffFulfilled);
        _staffRequirementFailed.SetActive(!staffFulfilled);
        // With useDepartment false, both department markers and the icon stay hidden, whatever
        // departmentFulfilled says.
        _departmentRequirementSuccess.SetActive(useDepartment? departmentFulfilled : false);
        _departmentRequirementFailed.SetActive(useDepartment && !departmentFulfilled);
        _departmentIcon.SetActive(useDepartment);
    }
}
