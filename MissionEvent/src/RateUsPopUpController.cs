/*
 * Shows a rate-the-app popup whose model carries an error flag, an optional secondary title key
 * and a warning-icon switch. Init applies these to the view, puts its own accept and decline
 * handlers on the model and then hands the model to the base controller. Both handlers save a
 * profile flag and close the popup, and accept first opens a store page.
 */
using SelriNex.Unity.Annotations;
using SelriNex.Unity.Metrics;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopUpModel : PopUpModel
{
    public bool isError = false;
    public string secondaryTitleKey = string.Empty;
	public bool showWarningIcons = true;

    public RateUsPopUpModel()
    {
        popUpIndex = PopUpSceneIndex.RateUsPopUp;
    }
}

public class RateUsPopUpController : PopUpController
{
	[SerializeField]
	private Text _secondaryTitleLabel;

	[SerializeField]
	private GameObject _warningIconsContainer;

	private RateUsPopUpModel _smallPopUpModel;

    /// <summary>
    /// The popup index is copied from the model and the callbacks are placed on the model before
    /// base.Init receives it. The error flag only sets the sort order here.
    /// </summary>
    public override void Init(PopUpModel model)
    {
        popUpIndex = model.popUpIndex;

        _smallPopUpModel = model as RateUsPopUpModel;
		Singleton<PopUpManager>.Instance.SetPopUpSortOrder(_smallPopUpModel.isError);
        _secondaryTitleLabel.text = I2.Loc.ScriptLocalization.Get(_smallPopUpModel.secondaryTitleKey);

		// Each of the two visibility checks only deactivates an object. Nothing here turns one
		// back on.
		if (!_smallPopUpModel.showWarningIcons)
		{
			_warningIconsContainer.SetActive(false);
		}

        // An empty or null key hides the whole label. The text set above does not matter in that
        // case.
        if (string.IsNullOrEmpty(_smallPopUpModel.secondaryTitleKey))
        {
            _secondaryTitleLabel.gameObject.SetActive(false);
        }

		_smallPopUpModel.onAcceptAction = onAcceptAction;
		_smallPopUpModel.onDeclineAction = onDeclineAction;

		base.Init(model);
	}

	private void onAcceptAction()
	{
        Application.OpenURL("market://details?id=com.example.hospitalapp");
        // Accept stores false and decline stores true for this profile flag. Each handler saves
        // the profile before closing the popup.
        Singleton<ProfileManager>.Instance.LocalProfileData.setRateUsPopUpShown(false);
		Singleton<ProfileManager>.Instance.SaveProfile(true);
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	private void onDeclineAction()
	{
        Singleton<ProfileManager>.Instance.LocalProfileData.setRateUsPopUpShown(true);
        Singleton<ProfileManager>.Instance.SaveProfile(true);
        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}
}
