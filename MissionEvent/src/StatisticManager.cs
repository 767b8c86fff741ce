/*
 * Answers two questions about a named game statistic: its current integer value and the
 * call-to-action screen linked to it. Each string overload turns the name into a StatisticValues
 * member with Constants.ParseEnum and hands it to the enum overload. Values are recomputed on
 * every call from live data on the ProfileManager, SlotManager and DataManager singletons, and the
 * class keeps no state between calls. Statistics with no case in a switch fall to its default: 0
 * for values, or a logged message and CallToActionType.Max for actions.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class StatisticManager {

	/// <summary>
	/// Callers that hold the statistic as text use this overload; the enum overload below does the
	/// work.
	/// </summary>
	public static int getIdValue(string id) {
		StatisticValues type = Constants.ParseEnum<StatisticValues>(id);
		return getIdValue (type);
	}

	/// <summary>
	/// Some cases read a stored profile counter directly and others call a calculate helper below
	/// that walks profile collections. The default returns 0, so a statistic with no case here
	/// reads as zero rather than failing.
	/// </summary>
	public static int getIdValue(StatisticValues type) {
		switch (type) {
			case StatisticValues.HardCurrencyAcquired: 
				return Singleton<SlotManager>.Instance.getCurrencyAmount (CurrencyTypes.HardCurrency);
			case StatisticValues.HardCurrencySpent:
				return 0;
			case StatisticValues.SoftCurrencyAcquired: 
				return Singleton<SlotManager>.Instance.getCurrencyAmount (CurrencyTypes.SoftCurrency);
			case StatisticValues.SoftCurrencySpent: 
				return Singleton<ProfileManager>.Instance.LocalProfileData.SoftCurrencyData.currency_spent;
			case StatisticValues.Reputation: 
				return Singleton<ProfileManager>.Instance.GetReputation();
			case StatisticValues.ReputationCollected: 
                return Singleton<ProfileManager>.Instance.GetReputationCollected();
			case StatisticValues.TotalBeds: 
				return StatisticManager.calculateTotalBeds();
			case StatisticValues.UsedBeds: 
				return StatisticManager.calculateUsedBeds();
			case StatisticValues.RushConstructions: 
				return Singleton<ProfileManager>.Instance.LocalProfileData.RushConstructions;
			case StatisticValues.RushUpgrades: 
				return Singleton<ProfileManager>.Instance.LocalProfileData.RushUpgrades;
			case StatisticValues.AverageEfficiency: 
				return StatisticManager.calculateAverageEfficiency();
			case StatisticValues.TotalOperations: 
				return StatisticManager.calculateTotalOperations();
			case StatisticValues.FailedOperations: 
				return StatisticManager.calculateFailedOperations ();
			case StatisticValues.TotalStaff: 
				return StatisticManager.calculateTotalStaff();
			case StatisticValues.TotalDepartments: 
				return StatisticManager.calculateTotalDepartments();
			case StatisticValues.TotalConstructionDepartments:
				return StatisticManager.calculateTotalConstructionDepartments();
			case StatisticValues.EmptyDepartments: 
				return StatisticManager.calculateEmptyDepartments();
			case StatisticValues.TotalWings: 
				return StatisticManager.calculateTotalWings();
			case StatisticValues.RecruitPurchased: 
				return Singleton<ProfileManager>.Instance.LocalProfileData.RecruitPurchased;
			case StatisticValues.PatientsDischarged: 
				return Singleton<ProfileManager>.Instance.LocalProfileData.PatientsDischarged;
			case StatisticValues.TotalItems: 
				return StatisticManager.calculateTotalItems();
			case StatisticValues.ItemHypothermyCollected: 
				return StatisticManager.calculateItemCollected (ConsumableType.Hypothermy);
			case StatisticValues.ItemHypothermySpent: 
				return StatisticManager.calculateItemSpent (ConsumableType.Hypothermy);
			case StatisticValues.ItemInsuranceCollected: 
				return StatisticManager.calculateItemCollected (ConsumableType.Insurance);
			case StatisticValues.ItemInsuranceSpent:
				return StatisticManager.calculateItemSpent (ConsumableType.Insurance);
			case StatisticValues.ItemCampaignCollected: 
				return StatisticManager.calculateItemCollected (ConsumableType.Campaign);
			case StatisticValues.ItemCampaignSpent: 
				return StatisticManager.calculateItemSpent (ConsumableType.Campaign);
			case StatisticValues.TotalUpgrades: 
				return StatisticManager.calculateTotalUpgrades ();
			case StatisticValues.TrainingUsed:
				return Singleton<ProfileManager>.Instance.LocalProfileData.TrainingUsed;
			case StatisticValues.TotalOperationsGrind:
				return calculateTotalOperationsGrind();
			case StatisticValues.TotalOperationsNotGrind:
				return calculateTotalOperationsNotGrind();
			case StatisticValues.TotalDepartmentsBought:
				return calculateTotalDepartmentsBought();
			case StatisticValues.TotalOperationsSucceed:
				return calculateTotalOperationsSucceed();
			case StatisticValues.TotalDepartmentsFilled:
                return calculateTotalDepartmentsFilled();
			case StatisticValues.CashFromDepartments:
                return Singleton<ProfileManager>.Instance.LocalProfileData.CashFromDepartments;
			case StatisticValues.StaffAtFullEnergy:
                return calculateStaffAtFullEnergy();
            default:
				return 0;
		}
	}

	public static CallToActionType getCallToActionType(string id) {
		StatisticValues type = Constants.ParseEnum<StatisticValues>(id);
		return getCallToActionType (type);
	}

	/// <summary>
	/// Several statistics share one action through stacked case labels. For example,
	/// TotalOperations, TotalOperationsNotGrind and TotalOperationsSucceed all lead to Operate.
	/// </summary>
	public static CallToActionType getCallToActionType(StatisticValues type) {
		switch (type) {
			case StatisticValues.HardCurrencyAcquired: 
				return CallToActionType.HardCurrencyShop;
			case StatisticValues.HardCurrencySpent:
				return CallToActionType.Manage; // No use for this currency atm
			case StatisticValues.SoftCurrencyAcquired: 
				return CallToActionType.Manage;
			case StatisticValues.SoftCurrencySpent:
				return CallToActionType.Manage; // No use for this currency atm
			case StatisticValues.Reputation: 
				return CallToActionType.Manage;
			case StatisticValues.ReputationCollected: 
				return CallToActionType.Manage;
			case StatisticValues.TotalBeds: 
				return CallToActionType.Manage;
			case StatisticValues.UsedBeds: 
				return CallToActionType.Manage;
			case StatisticValues.RushConstructions: 
				return CallToActionType.BuildShop;
			case StatisticValues.RushUpgrades: 
				return CallToActionType.BuildShop;
			case StatisticValues.AverageEfficiency: 
				return CallToActionType.Manage;
			case StatisticValues.TotalOperations:
			case StatisticValues.TotalOperationsNotGrind:
			case StatisticValues.TotalOperationsSucceed:
				return CallToActionType.Operate;
			case StatisticValues.FailedOperations: 
				return CallToActionType.Operate;
			case StatisticValues.TotalStaff: 
				return CallToActionType.RecluitmentShop;
			case StatisticValues.TotalDepartments:
			case StatisticValues.TotalDepartmentsBought:
				return CallToActionType.BuildShop;
			case StatisticValues.TotalConstructionDepartments:
				return CallToActionType.BuildShop;
			case StatisticValues.EmptyDepartments: 
				return CallToActionType.Manage;
			case StatisticValues.TotalWings: 
				return CallToActionType.BuildShop;
			case StatisticValues.RecruitPurchased: 
				return CallToActionType.RecluitmentShop;
			case StatisticValues.PatientsDischarged: 
				return CallToActionType.Manage;
			case StatisticValues.TotalItems: 
			case StatisticValues.ItemHypothermyCollected: 
			case StatisticValues.ItemInsuranceCollected: 
			case StatisticValues.ItemCampaignCollected: 
				return CallToActionType.ItemShop;
			case StatisticValues.ItemHypothermySpent: 
			case StatisticValues.ItemInsuranceSpent:
			case StatisticValues.ItemCampaignSpent: 
				return CallToActionType.Manage; // No use for these currency atm
			case StatisticValues.TotalUpgrades: 
				return CallToActionType.Manage;
			case StatisticValues.TrainingUsed:
				return CallToActionType.StaffCollection;
			case StatisticValues.TotalOperationsGrind:
				return CallToActionType.OperateScreen;
			case StatisticValues.TotalDepartmentsFilled:
				return CallToActionType.Manage;
			case StatisticValues.CashFromDepartments:
				return CallToActionType.Manage;
			case StatisticValues.StaffAtFullEnergy:
				return CallToActionType.Manage;
			// Callers can check for Max to tell an unmapped statistic from a real action; the log
			// line names the statistic to help find it.
			default:
				GameLog.Log ("call to action for statistic " + type.ToString () + " not found");
				return CallToActionType.Max;
		}
	}

	// To count all beds currently contained by all departments
	public static int calculateTotalBeds() {
		int total = 0;
		int wingIndex = 0;
		// Only the wing stored under key 0 in DepartmentsByWingMap is read, so departments in any
		// other wing add no beds.
		Dictionary<int, ProfileDepartmentData> wingDepartmentData = Singleton<ProfileManager>.Instance.DepartmentsByWingMap[wingIndex];
		foreach (ProfileDepartmentData departmentData in wingDepartmentData.Values) {
			DepartmentDataEntriesData departmentEntryData = null;
			CashLimiterEntriesData cashLimiterEntry = null;
			// A department is skipped when its Type has no entry in RoomsTypeDataMap, when its
			// logic type is not CashLimiter, or when its Logicentryid has no entry in
			// CashLimiterDataMap.
			if(Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(departmentData.Type, out departmentEntryData)){
				if(departmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter && Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue(departmentEntryData.Logicentryid, out cashLimiterEntry)) {
					// Bedsamount is indexed by level minus one, so level 1 reads index 0. For
					// example, a level 3 department whose Bedsamount is [2, 4, 6] adds 6 beds.
					total += cashLimiterEntry.Bedsamount[departmentData.Level - 1];
				}
			}
		}
		return total;
	}

	// Regarding the departments, we need to count how much beds have been assigned
	private static int calculateUsedBeds() {
		// Get the total used beds from departments
		int total = 0;
		int wingIndex = 0;
		Dictionary<int, ProfileDepartmentData> wingDepartmentData = Singleton<ProfileManager>.Instance.DepartmentsByWingMap[wingIndex];
		foreach (ProfileDepartmentData departmentData in wingDepartmentData.Values) {
			DepartmentDataEntriesData departmentEntryData = null;
			if(Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(departmentData.Type, out departmentEntryData)){
				// Unlike the total-beds count, this needs only the CashLimiter logic type and no
				// CashLimiterDataMap entry. It adds the department's InternalNumber as its used
				// beds, again for wing 0 only.
				if(departmentEntryData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter) {
					total += departmentData.InternalNumber;	
				}
			}
		}
		return total;
	}

	private static int calculateAverageEfficiency() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int sum = 0;
		int length = departments.Count;

		// Returning early keeps the division below from dividing by zero when no departments are
		// owned.
		if (length == 0) {
			return 0;
		}

		for (int i = 0; i < length; i++) {
			sum += departments[i].Efficiency;
		}

		// Integer division drops the fraction: efficiencies 70 and 85 give 155 / 2 = 77.
		return sum/length;
	}

	private static int calculateTotalOperations() {
		Dictionary<OperationTypes, ProfileSurgeryStatistics> operationsStatistics = Singleton<ProfileManager>.Instance.LocalProfileData.SurgeriesStatistics;
		int operations = 0;
		foreach (KeyValuePair<OperationTypes,ProfileSurgeryStatistics> entry in operationsStatistics) {
			operations += entry.Value.completed;
		}
		return operations;
	}

	private static int calculateTotalOperationsGrind() {
		Dictionary<OperationTypes, ProfileSurgeryStatistics> operationsStatistics = Singleton<ProfileManager>.Instance.LocalProfileData.SurgeriesStatistics;
		int operations = 0;
		foreach (KeyValuePair<OperationTypes,ProfileSurgeryStatistics> entry in operationsStatistics) {
			operations += entry.Value.completedGrinding;
		}
		return operations;
	}

	private static int calculateTotalOperationsNotGrind() {
		// Each helper walks SurgeriesStatistics once, so this makes two passes. Twelve completed
		// operations of which five were grinding give 7.
		return calculateTotalOperations() - calculateTotalOperationsGrind();
	}

	private static int calculateTotalOperationsSucceed() {
		Dictionary<OperationTypes, ProfileSurgeryStatistics> operationsStatistics = Singleton<ProfileManager>.Instance.LocalProfileData.SurgeriesStatistics;
		int operations = 0;
		foreach (KeyValuePair<OperationTypes,ProfileSurgeryStatistics> entry in operationsStatistics) {
			// Failures are taken from completions per operation type. Ten completed with three
			// failed adds 7 to the total.
			operations += (entry.Value.completed - entry.Value.failed);
		}
		return operations;
	}

	// From the operations set we need to figure out how much operatops has failed
	public static int calculateFailedOperations() {
		Dictionary<OperationTypes, ProfileSurgeryStatistics> operationsStatistics = Singleton<ProfileManager>.Instance.LocalProfileData.SurgeriesStatistics;
		int failedOperations = 0;
		foreach (KeyValuePair<OperationTypes,ProfileSurgeryStatistics> entry in operationsStatistics) {
			failedOperations += entry.Value.failed;
		}
		return failedOperations;
	}

	public static int calculateTotalStaff() {
		List<ProfileStaffData> staff = Singleton<ProfileManager>.Instance.LocalProfileData.StaffOwned;
		return staff.Count;
	}

	// Counts the owned departments that are not under construction
	public static int calculateTotalDepartments() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int totalDepartments = 0;
		for(int i = 0; i < departments.Count; i++) {
			// A negative ConstructionStartTime marks a finished department. The construction count
			// below uses a value above zero, so a department whose start time is exactly 0 is
			// counted by neither method.
			if(departments[i].ConstructionStartTime < 0) {
				totalDepartments ++;
			}
		}
		return totalDepartments;
	}

	public static int calculateTotalDepartmentsBought() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		return departments.Count;
	}

	public static int calculateTotalDepartmentsFilled() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int length = departments.Count;
		int operated = 0;
		for(int i = 0; i < length; i++) {
			if (departments[i].StaffData.Count > 0) {
				operated += 1;
			}
		}
		return operated;
	}

	public static int calculateTotalConstructionDepartments() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int totalUnderConstruction = 0; 
		for(int i = 0; i < departments.Count; i++) {
			// Only a start time above zero counts as under construction; 0 and negative values are
			// left out.
			if(departments[i].ConstructionStartTime > 0) {
				totalUnderConstruction ++;
			}
		}
		return totalUnderConstruction;
	}

	private static int calculateEmptyDepartments() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int numEmpty = 0;
		for (int i = 0; i < departments.Count; i++) {
			// A department counts as empty only when its type may take staff at all and it has no
			// staff entries. Types listed in Constants.InvalidDepartmentsForStaffAsignment are
			// never counted, even with no staff.
			if (IsValidDepartmentForStaffAssignment(departments[i].Type) && departments[i].StaffData.Count == 0) {
				numEmpty += 1;
			}
		}
		return numEmpty;
	}

    /// <summary>
    /// Negates a list lookup, so a department type is valid unless it appears in
    /// InvalidDepartmentsForStaffAsignment.
    /// </summary>
    static bool IsValidDepartmentForStaffAssignment(DepartmentType type)
    {
        return !Constants.InvalidDepartmentsForStaffAsignment.Contains(type);
    }
		
	private static int calculateTotalWings() {
		List<ProfileHospitalData> wings = Singleton<ProfileManager>.Instance.LocalProfileData.HospitalWingsOwned;
		return wings.Count;
	}

	public static int calculateTotalPatientsDischarged() {
		return Singleton<ProfileManager>.Instance.LocalProfileData.PatientsDischarged;
	}

	public static int calculateTotalItems() {
		int total = 0;
		// Adds up the amount of every consumable descriptor, mixing all consumable types into one
		// number.
		foreach(ConsumableDescriptor descriptor in Singleton<ProfileManager>.Instance.LocalProfileData.ConsumablesList) {
			total += descriptor.Amount ();
		}
		return total;
	}

	public static int calculateItemCollected(ConsumableType type) {
		ConsumableDescriptor item = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(type);
		// Reads the collected counter from the profile's descriptor for this consumable type; the
		// matching spent helper below reads the spent counter the same way.
		return item.collected;
	}

	public static int calculateItemSpent(ConsumableType type) {
		ConsumableDescriptor item = Singleton<ProfileManager>.Instance.LocalProfileData.GetConsumableDescriptor(type);
		return item.spent;
	}

	public static int calculateTotalTrainingCards() {
		return Singleton<ProfileManager>.Instance.LocalProfileData.TrainingItemMap.Count;
	}

	public static int calculateTotalUpgrades() {
		List<ProfileDepartmentData> departments = Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentsOwned;
		int length = departments.Count;
		int addedLevels = 0;
		for(int i = 0; i < length; i++) {
			// Level 1 is the base level, so each department adds its levels beyond the first.
			// Levels 1, 3 and 2 give 0 + 2 + 1 = 3 upgrades.
			if(departments[i].Level > 1) {
				addedLevels += departments[i].Level - 1;
			}
		}
		return addedLevels;
	}

	/// <summary>
	/// Counts owned staff whose isAtFullEnergy check passes at the moment of the call. Nothing here
	/// refreshes energy first, so the count depends on whatever energy values the profile holds
	/// then.
	/// </summary>
	public static int calculateStaffAtFullEnergy () {
		int totalStaffWithFullEnergy = 0;
		List<ProfileStaffData> staff = Singleton<ProfileManager>.Instance.LocalProfileData.StaffOwned;
		for (int i=0; i<staff.Count; i++) {
			if (staff [i].isAtFullEnergy ()) {
				totalStaffWithFullEnergy += 1;
			}
		}
		return totalStaffWithFullEnergy;
	}
}
