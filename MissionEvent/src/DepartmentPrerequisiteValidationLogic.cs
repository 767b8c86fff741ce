/*
 * Decides whether the player meets the unlock prerequisites of one department instance: reputation
 * level, staff counts per category, and the levels or counts of other departments.
 * InitPrerequisitesData must be called first. It builds a key from the department type and a
 * two-digit instance number, and looks the key up in DataManager's prerequisite map. If the key is
 * found, it sets the flags through the two Fetch methods. AreAllPrerequisitesDone combines the
 * flags, while the getters expose each one for display. If the key is not found, every flag stays
 * false and AreAllPrerequisitesDone returns false.
 */
using UnityEngine;

public class DepartmentPrerequisiteValidationLogic : MonoBehaviour
{
	const string c_prerequisiteIDPrefix = "_INSTANCE_";
	const string c_prerequisiteEmptyValue = "NONE";

	DepartmentDataEntriesData _departmentConfigData;

	protected string _prerequisiteID = string.Empty;
	public string PrerequisiteID { get { return _prerequisiteID; } }

	protected bool _isReputationPrerequisiteDone = false;
	public bool IsReputationPrerequisiteDone { get { return _isReputationPrerequisiteDone; } }

	protected bool _isStaffRequired = false;
	public bool IsStaffRequired { get { return _isStaffRequired; } }

	protected bool _isStaffPrerequisiteDone = false;
	public bool IsStaffPrerequisiteDone { get { return _isStaffPrerequisiteDone; } }

	protected bool _isDeptLevelRequired = false;
	public bool IsDeptLevelRequired { get { return _isDeptLevelRequired; } }

	protected bool _isDeptLevelPrerequisiteDone = false;
	public bool IsDeptLevelPrerequisiteDone { get { return _isDeptLevelPrerequisiteDone; } }

	protected bool _isDeptAmountRequired = false;
	public bool IsDeptAmountRequired { get { return _isDeptAmountRequired; } }

	protected bool _isDeptAmountPrerequisiteDone = false;
	public bool IsDeptAmountPrerequisiteDone { get { return _isDeptAmountPrerequisiteDone; } }

	public void InitPrerequisitesData(DepartmentDataEntriesData deptData, int instanceToCheck)
	{
		_departmentConfigData = deptData;

		string instanceOrder = string.Empty;
		// Single-digit instances are padded with a zero, so instance 3 gives "_INSTANCE_03" and
		// instance 12 gives "_INSTANCE_12".
		if (instanceToCheck < 10)
		{
			instanceOrder = "0";
		}

		string instanceID = c_prerequisiteIDPrefix + instanceOrder + instanceToCheck;

		_prerequisiteID = _departmentConfigData.DEPARTMENTTYPE.ToString() + instanceID;

		DepartmentPrerequisitesEntriesData prerequisitesData = null;
		if (Singleton<DataManager>.Instance.DepartmentPrerequisitesDataMap.TryGetValue(_prerequisiteID, out prerequisitesData))
		{
			// instanceToCheck is 1-based while Reputationlimits is read from index 0, so instance
			// 1 reads element 0.
			int instanceIndexToCheck = instanceToCheck - 1;
			int currentReputation = Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level;
			int requiredReputation = _departmentConfigData.Reputationlimits[instanceIndexToCheck];
			if (IsPrerequisiteDone(currentReputation, requiredReputation))
			{
				_isReputationPrerequisiteDone = true;
			}

			FetchStaffRequirements(prerequisitesData);

			FetchDepartmentsRequirements(prerequisitesData);
		}
	}

	protected void FetchDepartmentsRequirements(DepartmentPrerequisitesEntriesData prerequisitesData)
	{
		// The department, level and amount arrays are read in parallel by index. A "NONE" entry
		// ends the list, so entries after it are ignored.
		string[] requiredDept = prerequisitesData.Departmentsrequired;
		int[] requiredDeptLevels = prerequisitesData.Departmentslevelrequired;

		for (int reqDepts = 0; reqDepts < requiredDept.Length; reqDepts++)
		{
			string deptTypeStr = requiredDept[reqDepts];
			if (deptTypeStr == c_prerequisiteEmptyValue)
			{
				break;
			}

			int levelReq = requiredDeptLevels[reqDepts];
			// System.Enum.Parse throws if the string is not a DepartmentType name.
			DepartmentType neededDeptType = (DepartmentType)System.Enum.Parse(typeof(DepartmentType), deptTypeStr);

			// A positive level compares the highest level the player has among departments of that
			// type. A level of 0 or less instead compares how many departments of that type the
			// player owns with the amount array.
			if (levelReq > 0)
			{
				_isDeptLevelRequired = true;

				if (IsPrerequisiteDone(Singleton<ProfileManager>.Instance.GetHighestLevelForDepartmentsOfType(neededDeptType), levelReq))
				{
					_isDeptLevelPrerequisiteDone = true;
				}
				else
				{
					// The first unmet entry leaves its flag false and stops the loop, so no later
					// entry of either kind is checked.
					_isDeptLevelPrerequisiteDone = false;
					break;
				}
			}
			else
			{
				_isDeptAmountRequired = true;

				if (IsPrerequisiteDone(Singleton<ProfileManager>.Instance.GetTotalDepartmentsOfType(neededDeptType), prerequisitesData.Departmentsamountrequired[reqDepts]))
				{
					_isDeptAmountPrerequisiteDone = true;
				}
				else
				{
					_isDeptAmountPrerequisiteDone = false;
					break;
				}
			}
		}
	}

	protected void FetchStaffRequirements(DepartmentPrerequisitesEntriesData prerequisitesData)
	{
		string[] requiredStaff = prerequisitesData.Staffrequired;
		int[] requiredStaffAmount = prerequisitesData.Staffamountrequired;

		for (int reqStaff = 0; reqStaff < requiredStaff.Length; reqStaff++)
		{
			string staffCatStr = requiredStaff[reqStaff];
			if (staffCatStr == c_prerequisiteEmptyValue)
			{
				break;
			}

			// Any real entry, met or not, marks staff as required, so an unmet requirement still
			// counts in AreAllPrerequisitesDone.
			_isStaffRequired = true;

			StaffCategory neededStaffCat = (StaffCategory)System.Enum.Parse(typeof(StaffCategory), staffCatStr);
			if (IsPrerequisiteDone(Singleton<ProfileManager>.Instance.GetTotalStaffOfCategory(neededStaffCat), requiredStaffAmount[reqStaff]))
			{
				_isStaffPrerequisiteDone = true;
			}
			else
			{
				_isStaffPrerequisiteDone = false;
				// The first category the player falls short in ends the check with the flag false.
				break;
			}
		}
	}

	protected bool IsPrerequisiteDone(int current, int prerequisiteTotal)
	{
		// The comparison is inclusive, so being exactly equal to the requirement counts as met.
		if(current >= prerequisiteTotal)
		{
			return true;
		}
		return false;
	}

	public bool AreAllPrerequisitesDone()
	{
		// Reputation is always checked. The other three only count when a real entry of that kind
		// was seen, so a department with no staff or department entries passes on reputation
		// alone.
		if (!_isReputationPrerequisiteDone) return false;

		if (_isStaffRequired && !_isStaffPrerequisiteDone) return false;

		if (_isDeptLevelRequired && !_isDeptLevelPrerequisiteDone) return false;

		if (_isDeptAmountRequired && !_isDeptAmountPrerequisiteDone) return false;

		return true;
	}
}
