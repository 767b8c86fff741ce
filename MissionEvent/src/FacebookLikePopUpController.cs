/*
 * Sets up a small pop-up from its model: sort order from the error flag, a localized secondary
 * title that is hidden when its key is empty, and warning icons hidden when the model turns them
 * off, all before the base setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookLikePopUpController : PopUpController
{
	[SerializeField]
	private Text _secondaryTitleLabel;

	[SerializeField]
	private GameObject _warningIconsContainer;

	private FacebookLikePopUpModel _smallPopUpModel;

	public override void Init(PopUpModel model)
	{
		popUpIndex = model.popUpIndex;
		_smallPopUpModel = (model as FacebookLikePopUpModel);
		Singleton<PopUpManager>.Instance.SetPopUpSortOrder(_smallPopUpModel.isError);
		_secondaryTitleLabel.text = I2.Loc.ScriptLocalization.Get(_smallPopUpModel.secondaryTitleKey);
		if (!_smallPopUpModel.showWarningIcons)
		{
			_warningIconsContainer.SetActive(value: false);
		}
		if (string.IsNullOrEmpty(_smallPopUpModel.secondaryTitleKey))
		{
			_secondaryTitleLabel.gameObject.SetActive(value: false);
		}
		base.Init(model);
	}
}
