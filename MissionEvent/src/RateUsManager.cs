/*
 * Decides whether to show a rating prompt and builds that prompt from localization keys set in the
 * inspector. init must run first: it loads the minimum player level and a required mission id from
 * DataManager's rate-us configuration. checkForRateUsPopUp then checks the local profile and the
 * mission state, and if they allow it, passes a popup model to PopUpManager.
 */
using UnityEngine;
using I2.Loc;

public class RateUsManager : MonoBehaviour {
	
	[SerializeField]
	[TermsPopup]
	private string	_locKeyTitle;
	
	[SerializeField]
	[TermsPopup]
	private string _locKeySubtitle;
	
	[SerializeField]
	private bool _showSubtitle;
	
	[SerializeField]
	[TermsPopup]
	private string	_locKeyDescription;
	
	[SerializeField]
	[TermsPopup]
	private string	_locKeyAcceptButton;
	
	[SerializeField]
	[TermsPopup]
	private string	_locKeyLaterButton;

	/// <summary>
	/// Stays 0 when the configuration has no level entry, so the level check then passes for every
	/// player.
	/// </summary>
	private int _requirementPlayerLevel;
	private string _requiredMissionId = string.Empty;
	
	public void init() {
		RateUsEntriesData entry = null;
		if (Singleton<DataManager>.Instance.RateUsConfigDataMap.TryGetValue(RateUsConfigurationId.MinPlayerLevelRequired, out entry)) {
			_requirementPlayerLevel = int.Parse(entry.Configvalue);
		}
		
		if (Singleton<DataManager>.Instance.RateUsConfigDataMap.TryGetValue(RateUsConfigurationId.MissionCompletedRequired, out entry)) {
			_requiredMissionId = entry.Configvalue;
		}
	}
	
	public void checkForRateUsPopUp() {
		if (canShowRateUsPopUp()) {
			showRateUsPopUp();
		}
	}
	
	private bool canShowRateUsPopUp() {
		
		if (Singleton<ProfileManager>.Instance.LocalProfileData.hasShownRateUsPopUp()) {
			return false;
		}
		
		if (Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level < _requirementPlayerLevel) {
			return false;
		}
		
		MissionStatus status = null;
		// A mission id missing from MissionStatus, including the empty default, does not block the
		// popup; only a found mission that is neither Completed nor Killed does.
		if (Singleton<MissionManager>.Instance.MissionStatus.TryGetValue(_requiredMissionId, out status)) {
			if (status.missionState != MissionStates.Completed && status.missionState != MissionStates.Killed) {
				return false;
			} 
		}

		return true;
	}
	
	public void showRateUsPopUp(bool saveInProfile = true) {
		RateUsPopUpModel popup = new RateUsPopUpModel();
		popup.buttonAcceptTextKey = _locKeyAcceptButton;
		popup.buttonDeniedTextKey = _locKeyLaterButton;
		popup.titleTextKey = _locKeyTitle;
		if (_showSubtitle) {
			popup.secondaryTitleKey = _locKeySubtitle;
		} else {
			popup.secondaryTitleKey = string.Empty;
		}
		popup.descriptionTextKey = _locKeyDescription; 

		Singleton<PopUpManager>.Instance.ShowPopUp(popup);
	}
}
