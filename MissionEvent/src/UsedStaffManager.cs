/*
 * Tracks which staff members are currently assigned, keyed by staff id, through one shared
 * instance created on first use. Add records an assignment only when the id has none, and Remove
 * clears it only when the recorded type matches the one given. Successful changes are reported to
 * analytics: research-node and event-mission adds, and event-mission removals. Each id holds at
 * most one assignment at a time.
 */
using System.Collections.Generic;
/// <summary>
/// Pairs the assignment kind with the id of the assigned target, such as the event mission id used
/// in analytics location strings.
/// </summary>
public class StaffAssignationData
{
    public string id;
    public StaffAssignationType type;
}

public class UsedStaffManager
{
	/// <summary>
	/// Maps staff id to its single current assignment; having a key here is what makes a staff
	/// member busy.
	/// </summary>
	private Dictionary<int, StaffAssignationData> _usedStaff;

	public static UsedStaffManager _usedStaffManager;

	// Constructor

	public UsedStaffManager()
	{
		_usedStaff = new Dictionary<int, StaffAssignationData>();
	}

	public static UsedStaffManager Instance
	{
		get
		{
			// Created on the first access and reused afterwards.
			if(_usedStaffManager == null)
				_usedStaffManager = new UsedStaffManager();

			return _usedStaffManager;
		}
	}

	// Methods

	public bool Add(int staffId, StaffAssignationType assignationType, string assignationId)
	{
		// A second Add for an already-assigned id is refused, and the existing type is logged; the
		// original assignment stays unchanged.
		if(IsBusy(staffId))
		{
			StaffAssignationData staffAssignationData = GetStaffAsignationData(staffId);
			GameLog.LogWarning(string.Format("Unable to add Staff [{0}] as assigned to [{1}] because it´s already assigned to [{2}].", staffId, assignationType, staffAssignationData.type ));
			return false;
		}
		else
		{
			_usedStaff[staffId] = new StaffAssignationData { type = assignationType, id = assignationId };
		}

		// Analytics
		var profileStaffData = ProfileManager.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
		var staffData = DataManager.Instance.StaffConfigurationDataMap.TryGetValueWithDefaultReturn(profileStaffData.StaffTypeID, null);
		string location;
        // Reached only after a successful add; other assignment types fall through without any
        // analytics call.
        switch (assignationType)
        {
        	case StaffAssignationType.ResearchNode:
				location = Constants.SLOT_RESEARCHSCREEN;
				AnalyticsManager.Instance.StaffMoved(staffData.Stafftypeid, staffData.STAFFRANK,
                    profileStaffData.EnergyCurrentFloat, AnalyticsManager.StaffMovementReason.AssignedToResearch, location);
				break;
			case StaffAssignationType.EventMission:
				// For example, assignationId "m7" gives the location "eventMission_m7".
				location = $"eventMission_{assignationId}";
				AnalyticsManager.Instance.StaffMoved(staffData.Stafftypeid, staffData.STAFFRANK,
                    profileStaffData.EnergyCurrentFloat, AnalyticsManager.StaffMovementReason.AssignToEventMission, location);
				break;				
		}

		return true;
	}

	public bool IsBusy (int staffId)
	{
		return _usedStaff.ContainsKey(staffId);
	}

	public bool IsBusy (int staffId, StaffAssignationType assignationType)
	{
		// True only when the staff member is assigned with this exact type, so a member on a
		// research node is not busy for EventMission.
		return _usedStaff.ContainsKey(staffId) && _usedStaff[staffId].type == assignationType;
	}

    public StaffAssignationData GetStaffAsignationData(int staffId)
    {
        // Unassigned ids get a fresh record with type None and a null id instead of null, so Add's
        // warning can read type.
        return _usedStaff.TryGetValueWithDefaultReturn(staffId, new StaffAssignationData() { type = StaffAssignationType.None });
    }

	public bool Remove (int staffId, StaffAssignationType assignationType)
	{	
		// A wrong type logs a warning and keeps the assignment in place.
		if(IsBusy(staffId, assignationType))
		{
			// Analytics
            var profileStaffData = ProfileManager.Instance.LocalProfileData.GetStaffProfileDataByID(staffId);
			var staffData = DataManager.Instance.StaffConfigurationDataMap.TryGetValueWithDefaultReturn(profileStaffData.StaffTypeID, null);
			string location;
            switch (assignationType)
            {
                case StaffAssignationType.ResearchNode:
                    break;
                case StaffAssignationType.EventMission:
                    // The mission id is read here, before the entry is removed below.
                    location = $"eventMission_{_usedStaff[staffId].id}";
                    AnalyticsManager.Instance.StaffMoved(staffData.Stafftypeid, staffData.STAFFRANK,
                        profileStaffData.EnergyCurrentFloat, AnalyticsManager.StaffMovementReason.UnassignFromEventMission, location);
                    break;
            }

            return _usedStaff.Remove(staffId);
		}
		
		else
		{
			GameLog.LogWarning(string.Format("Unable to remove from busy state to [{0}] because is not assigned to [{1}]", staffId, assignationType));
			return false;
		}
	}
}
