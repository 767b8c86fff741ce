/*
 * Sets up a small pop-up before handing off to the base class. The sort order follows the error
 * flag, the secondary title is filled in or hidden when its key is empty, and the warning icons
 * are hidden when the model says so.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallPopUpController : PopUpController
{
    [SerializeField] private Text _secondaryTitleLabel = null;
    [SerializeField] private GameObject _warningIconsContainer = null;

    private SmallPopUpModel _smallPopUpModel;

    public override void Init(PopUpModel model)
    {
        popUpIndex = model.popUpIndex;

        _smallPopUpModel = model as SmallPopUpModel;
        // Set before any content is filled in, using the model's error flag.
        Singleton<PopUpManager>.Instance.SetPopUpSortOrder(_smallPopUpModel.isError);

        _secondaryTitleLabel.text = I2.Loc.ScriptLocalization.Get(_smallPopUpModel.secondaryTitleKey);

        // The container is only ever turned off here, never turned back on.
        if (!_smallPopUpModel.showWarningIcons)
        {
            _warningIconsContainer.SetActive(false);
        }

        if (string.IsNullOrEmpty(_smallPopUpModel.secondaryTitleKey))
        {
            _secondaryTitleLabel.gameObject.SetActive(false);
        }

        // Called last, after the pop-up's own content has been set.
        base.Init(model);
    }
}
