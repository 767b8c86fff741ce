/*
 * Holds one active secondary mission's saved progress; the constructor sets every inherited
 * staffIds slot to -1.
 */
using UnityEngine;

public class ProfileActiveSecondaryMissionData : ProfileMissionDataBase {
	public int initialAmount;
	public int objectiveProgress;
	public MissionStates missionState;
	public int textToUseNumber;
	public int operation1Number;
	public int operation2Number;
	public int operation3Number;

	public ProfileActiveSecondaryMissionData() : base() {
		for (int i = 0; i < staffIds.Length; i++) { staffIds[i] = -1; }
	}
}
