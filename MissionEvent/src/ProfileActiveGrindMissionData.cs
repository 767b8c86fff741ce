/*
 * Stores one active grind mission's saved progress: its starting amount, progress, state, text and
 * operation numbers, and its room and cycle timing. The constructor sets each inherited staffIds
 * entry to -1.
 */
using System;

public class ProfileActiveGrindMissionData : ProfileMissionDataBase
{
	public ProfileActiveGrindMissionData() 
	{
		for (int i = 0; i < this.staffIds.Length; i++) 
		{
			this.staffIds[i] = -1;
		}
	}

	public int initialAmount;
	public int objectiveProgress;

	public MissionStates missionState;

	public int textToUseNumber;
	public int operation1Number;
	public int operation2Number;
	public int operation3Number;

	//Cycle variables
	public DateTime startTime;

	public int roomNumber;
	public DepartmentType departmentType;
	public DailyGrindRoom.GrindRoomState roomState;

	public DateTime endCycletime;
	public DateTime grindMaxTimeWaiting;
}
