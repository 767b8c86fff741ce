/*
 * Displays the requirements of a staff slot: energy, job and stat level. Each requirement has its
 * own UI element, and that element is hidden when the requirement is absent. Every call to
 * Initialize sets all three elements again, so no earlier state carries over.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class StaffSlotRequirementsController : MonoBehaviour
{
    [SerializeField]
    private Text _energyNeccesary;
    [SerializeField]
    private Text _jobNeccesary;

    [SerializeField]
    private GameObject _statNecessaryObject;
    [SerializeField]
    private Image _statNecessaryImage;
    [SerializeField]
    private Text _statNecessaryLevel;
    [SerializeField]
    private Sprite[] _statIcons;

    /// <summary>
    /// Only targetEnergy is required. With the defaults, the job and stat elements are hidden and
    /// only the energy is shown.
    /// </summary>
    public void Initialize(int targetEnergy, StaffCategory targetJob = StaffCategory.NONE, TrainingItemTypes statRequired = TrainingItemTypes.Max, int statLevelRequired = 0)
    {  
        // A zero or negative energy hides the label.
        if(targetEnergy > 0)
        {
            _energyNeccesary.text = targetEnergy.ToString();
            _energyNeccesary.gameObject.SetActive(true);
        }
        else
        {
            _energyNeccesary.gameObject.SetActive(false);
        }

        if (targetJob != StaffCategory.NONE)
        {
            _jobNeccesary.gameObject.SetActive(true);
            _jobNeccesary.text = ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(targetJob));
        }
        else
        {
            _jobNeccesary.gameObject.SetActive(false);
        }

        // Whether the stat is shown depends on the level alone, not on statRequired.
        if(statLevelRequired == 0)
        {
            _statNecessaryObject.SetActive(false);
        }
        else
        {
            _statNecessaryObject.SetActive(true);
            // The enum's integer value indexes _statIcons, so the sprites must follow the enum
            // order.
            _statNecessaryImage.sprite = _statIcons[(int)statRequired];
            _statNecessaryLevel.text = statLevelRequired.ToString();
        }
    }
}
