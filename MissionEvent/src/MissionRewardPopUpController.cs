/*
 * Shows mission rewards one at a time from the model's mission list, each through the
 * mission-complete screen with OnClaimAction as its claim callback. Each claim shows the next
 * reward until the list runs out. It then refreshes the missions if the last scene controller on
 * screen is MissionMainSceneController. Then it either closes the popup or, when the last mission
 * read forces narrative, closes it and runs the hospital controller's post-loading coroutine. A
 * forced close advances one step the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionRewardPopUpController : PopUpController {
	[SerializeField] private MissionCompleteScreenLogic _missionCompleteScreenLogic;

	[Tooltip("Image order from MissionRewardType: SoftCurrency, Reputation, ConsumableHypothermy, ConsumableInsurance, ConsumableCampaign")]
	[SerializeField] private List<Sprite> _missionRewardImageGroup = new List<Sprite>();

	[Tooltip("Image order from TrainingItemTypes: Skill, Dedication, Empathy")]
	[SerializeField] private List<Sprite> _trainingRewardImageGroup = new List<Sprite>();

	private MissionRewardPopUpModel _missionRewardModel;

	private int _missionIndex;
    private MissionDataEntriesData _currentData;

	private bool _displayingRewards;

	protected override void Awake(){
		GameLog.Log("Registering popup: " + this.gameObject.name);
		
		PopUpManager.Instance.SetPopUpController(this);
	}

	public override void Init(PopUpModel model){
		popUpIndex = model.popUpIndex;

		_missionRewardModel = model as MissionRewardPopUpModel;
		// Restarts at the first mission each time the popup is initialised.
		_missionIndex = 0;

		model.onAcceptAction = null;

		_titleText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Finished");
		_buttonTextLabels[0].text = I2.Loc.ScriptLocalization.Get("General/Message_Claim");

		_displayingRewards = true;

		SetNextMissionReward();
	}

	public void SetNextMissionReward(){
		// Index counts rewards already handled. A missing training card is skipped.
		if(_missionRewardModel.missionList.Count > _missionIndex){
			_currentData = _missionRewardModel.missionList[_missionIndex].missionData;

			Sprite rewardImage = null;

			if(Constants.ParseEnum<MissionRewardType>(_currentData.Missionrewardtype[0]) == MissionRewardType.TrainingCardEntry){
				// The reward amount holds the card number, padded to four digits: "7" gives the
				// key TC0007.
				string trainingCardKey = "TC" + int.Parse(_currentData.Missionrewardamount[0]).ToString("0000");
				TrainingCardEntriesData cardTrainingEntry;

				if(DataManager.Instance.TrainingConfigData.TryGetValue(trainingCardKey, out cardTrainingEntry)){
					// The training sprite list is indexed by the card's item type value.
					rewardImage = _trainingRewardImageGroup[(int)cardTrainingEntry.TRAININGITEMTYPES];
				} else {
					GameLog.LogError("Mission Reward " + trainingCardKey + " doesn't exist!");
					// The bad entry is counted as handled, then OnClaimAction shows the next
					// reward or finishes; _currentData then still names the skipped mission.
					_missionIndex++;
					OnClaimAction();
					return;
				}
			} else {
				rewardImage = _missionRewardImageGroup[(int)(Constants.ParseEnum<MissionRewardType>(_currentData.Missionrewardtype[0]))];
			}

			_missionCompleteScreenLogic.ShowPrize(
				_currentData.Successtitle,
				_currentData.Successsubtitle, 
				_currentData.Successdescription,
				rewardImage,
				OnClaimAction,
				MissionManager.ParseRewardAmount(Constants.ParseEnum<MissionRewardType>(_currentData.Missionrewardtype[0]), _currentData.Missionrewardamount[0]),
				true
			);

			// Advanced after ShowPrize, so when the claim callback runs the index already points
			// past the reward on screen.
			_missionIndex++;

		} else {
			GameLog.LogError("No more prizes for mission reward screen!");
		}
	}

	private void OnClaimAction(){
		if(_missionRewardModel.missionList.Count > _missionIndex){
			SetNextMissionReward();
		} else {
			MissionMainSceneController missionMain = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as MissionMainSceneController;
			if(missionMain != null){
				missionMain.UILogic.updateListMissions();
			}
			_displayingRewards = false;

			// Checks only the last mission read, not every mission in the list.
			if(_currentData.Forcenarrative){
				StartCoroutine(DisplayNarrative());
			} else {
			    PopUpManager.Instance.CloseCurrentPopUp();
			}
		}
	}

	private IEnumerator DisplayNarrative()
	{
		PopUpManager.Instance.CloseCurrentPopUp();

		yield return StartCoroutine(_missionRewardModel.hospitalController.OnPostLoading());

	}

	/// <summary>
	/// Pending rewards advance one step; the return is true only while rewards still remain after
	/// that step.
	/// </summary>
	public override bool OnForcedClose(){
		if(_displayingRewards){
			OnClaimAction();
		}

		return _displayingRewards;
	}
}
