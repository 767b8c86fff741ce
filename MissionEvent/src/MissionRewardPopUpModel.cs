/*
 * Carries completed missions and the hospital controller to the reward popup, and fixes its scene
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionRewardPopUpModel : PopUpModel {
	public List<MissionStatus> missionList;
    public bool mustGoToNarrative;
    public HospitalMainViewController hospitalController;

	public MissionRewardPopUpModel() {
		popUpIndex = PopUpSceneIndex.MissionRewardPopUpScene;
	}
}
