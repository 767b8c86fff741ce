/// <summary>
/// What keeps a staff member busy in UsedStaffManager.
/// </summary>
public enum StaffAssignationType
{
	None,
	ResearchNode,
	EventMission,
	SecondaryMission,
	MainMission,
	PassiveMission
}
