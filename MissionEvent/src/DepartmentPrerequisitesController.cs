/*
 * Fills the department prerequisites screen from its scene model. InitSequence sets the title, the
 * instance counter and the price first. It then runs a coroutine that looks up the prerequisite
 * entry for the validator's ID and builds one row per requirement under a shared anchor. The
 * reputation row reuses a serialized instance, while staff and department rows are instantiated
 * from prefabs, and the coroutine yields while rows are still initializing. Both steps read
 * _prerequisitesModel, so InitSequence must assign it before either runs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for the Department prerequisites scene
/// Display details about department prerequisites
/// </summary>
public class DepartmentPrerequisitesController : SceneController
{
    //Basic Department UI Data
    [SerializeField] private Text _departmentTitleText;
    /// <summary>
    /// Shows which instance of the department is being checked, out of the total number of
    /// instances it allows.
    /// </summary>
    [SerializeField] private Text _departmentInstanceText;
    [SerializeField] private Text _departmentCostText;
    /// <summary>
    /// Currency icon beside the price, chosen from _currencySprite by the bundle's currency type.
    /// </summary>
    [SerializeField] private Image _departmentCostImage;
    /// <summary>
    /// Index 0 is used for hard currency and index 1 for every other currency type, so the array
    /// needs at least two entries.
    /// </summary>
    [SerializeField] private Sprite[] _currencySprite;

    //Prerequisites general data
    [SerializeField] private Transform _prerequisitesAnchor;
    /// <summary>
    /// The reputation row already lives in the scene and is initialized in place, not instantiated.
    /// </summary>
    [SerializeField] private DepartmentPrerequisiteDataLogic _prerequisiteReputation;
    /// <summary>
    /// Prefab cloned once per required staff category.
    /// </summary>
    [SerializeField] private GameObject _prerequisiteStaff;
    /// <summary>
    /// Prefab cloned for department requirements counted by number owned, used when the required
    /// level is zero or less.
    /// </summary>
    [SerializeField] private GameObject _prerequisiteDepartment;
    /// <summary>
    /// Prefab cloned for department requirements that ask for a minimum level.
    /// </summary>
    [SerializeField] private GameObject _prerequisiteDepartmentLevel;
    /// <summary>
    /// Maps a staff category to the sprite shown on its row.
    /// </summary>
    [SerializeField] private StaffCategoryIconRetriever _staffIconHandler;
    /// <summary>
    /// Its active state decides in OnBackTransition whether back leaves the scene or asks to exit
    /// the game.
    /// </summary>
    [SerializeField] private GameObject _backButtonObj;

    /// <summary>
    /// The prerequisites scene model to use
    /// </summary>
    protected DepartmentPrerequisitesSceneModel _prerequisitesModel;
    /// <summary>
    /// Reference to the localization key associated with the Reputation level required
    /// </summary>
    private const string c_prerequisiteReputationLocKey = "General/Reputation_Label";
    /// <summary>
    /// Reference to the localization key associated with the Prerequisite Department level required
    /// </summary>
    private const string c_prerequisiteDeptLevelLocKey = "Store/PopUp_Prerequisites_Label_Level";

    /// <summary>
    /// Initializes the UI values for the prerequisites scene
    /// </summary>
    /// <param name="model">the scene model to be used by the prerequisites scene</param>
    public override IEnumerator InitSequence(SceneModel model)
    {
        // Guards against building the rows twice; later calls after a finished init do nothing.
        if (_isInitialized == false)
        {
            _sceneModel = model;
            // The as cast yields null for any other model type, and InitializeGeneralData would
            // then throw on the first member access.
            _prerequisitesModel = _sceneModel as DepartmentPrerequisitesSceneModel;
            InitializeGeneralData();

            // The flag below is set only once every prerequisite row has been built and waited on.
            yield return StartCoroutine(InitializePrerequisitesData());
          
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Setup the current department basic data, name, instance and cost
    /// </summary>
    protected virtual void InitializeGeneralData()
    {
        _departmentTitleText.text = I2.Loc.ScriptLocalization.Get(_prerequisitesModel.CurrentDepartmentConfigData.Namelocalizedkey);
        // Builds the counter text; for example, instance 2 of a department with four reputation
        // limits shows "2/4".
        _departmentInstanceText.text = _prerequisitesModel.DepartmentInstanceToCheck.ToString() + "/" + _prerequisitesModel.CurrentDepartmentConfigData.Reputationlimits.Length;

        int cost;
        CurrencyTypes costType;
        // The store ID takes a zero-based index, so instance 1 maps to slot 0; price and currency
        // come back through the out parameters.
        Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.departmentStoreId(_prerequisitesModel.CurrentDepartmentConfigData.DEPARTMENTTYPE, _prerequisitesModel.DepartmentInstanceToCheck - 1), out cost, out costType);
        _departmentCostText.text = Constants.GetCultureLocalizedAmount(cost);
        _departmentCostImage.sprite = costType == CurrencyTypes.HardCurrency ? _currencySprite[0] : _currencySprite[1];
    }

    /// <summary>
    /// Checks the conditions for the prerequisites and displays the data
    /// </summary>
    protected IEnumerator InitializePrerequisitesData()
    {
        List<DepartmentPrerequisiteDataLogic> prerequisitesMenuItemData = new List<DepartmentPrerequisiteDataLogic>();

        DepartmentPrerequisitesEntriesData prerequisitesData = null;
        // If no prerequisite entry exists for this ID, no rows are initialized at all, not even
        // reputation.
        if (Singleton<DataManager>.Instance.DepartmentPrerequisitesDataMap.TryGetValue(_prerequisitesModel.PrerequisiteValidator.PrerequisiteID, out prerequisitesData))
        {
            // Instances are 1-based, while Reputationlimits is 0-based.
            int currDeptLimitReqLevelIndex = _prerequisitesModel.DepartmentInstanceToCheck - 1;
            int currentDeptReputationLimit = _prerequisitesModel.CurrentDepartmentConfigData.Reputationlimits[currDeptLimitReqLevelIndex];
            // Starts from the rank keyed 1, so that key must exist in the map or the indexer
            // throws.
            PlayerRankEntriesData playerRank = Singleton<DataManager>.Instance.PlayerRankDataMap[1];
            // Walks the ranks in the map's enumeration order and keeps the last one whose
            // requirement is within the limit, stopping at the first that exceeds it. With
            // requirements 0, 20 and 60 and a limit of 50, the rank requiring 20 is chosen.
            foreach (KeyValuePair<int, PlayerRankEntriesData> currPlayerRank in Singleton<DataManager>.Instance.PlayerRankDataMap)
            {
                if (currentDeptReputationLimit >= currPlayerRank.Value.Ranklevelrequirement)
                {
                    playerRank = currPlayerRank.Value;
                }
                else
                {
                    break;
                }
            }
            // Passes the player's current level and the department's reputation limit, the
            // localized reputation label, no sprite, the chosen rank's asset path and "None".
            _prerequisiteReputation.Initialize(Singleton<ProfileManager>.Instance.LocalProfileData.PlayerRankAndLevel.Level, currentDeptReputationLimit, I2.Loc.ScriptLocalization.Get(c_prerequisiteReputationLocKey), null, playerRank.Rankassetpath, "None");
            prerequisitesMenuItemData.Add(_prerequisiteReputation);

            //Create/display the prerequisite staff entries
            for (int staffIndex = 0; staffIndex < prerequisitesData.Staffrequired.Length; staffIndex++)
            {
                // The flag is the same on every pass, so when staff is not required no staff rows
                // are created.
                if (!_prerequisitesModel.PrerequisiteValidator.IsStaffRequired)
                {
                    break;
                }
                DepartmentPrerequisiteDataLogic staffPrerequisite = InstantiatePrerequisite(_prerequisiteStaff).GetComponent<DepartmentPrerequisiteDataLogic>();
                // Enum.Parse throws ArgumentException if the configured string is not a
                // StaffCategory member name.
                StaffCategory category = (StaffCategory)Enum.Parse(typeof(StaffCategory), prerequisitesData.Staffrequired[staffIndex]);
                Sprite categoryIcon = _staffIconHandler.GetStaffIconForCategory(category);
                string locKey = ProfileStaffData.GetLocalizationKeyForStaffCategory(category);
                // Compares the player's total staff of that category with the amount at the same
                // index; Staffamountrequired must be at least as long as Staffrequired.
                staffPrerequisite.Initialize(Singleton<ProfileManager>.Instance.GetTotalStaffOfCategory(category), prerequisitesData.Staffamountrequired[staffIndex], I2.Loc.ScriptLocalization.Get(locKey), categoryIcon, string.Empty, string.Empty);

                prerequisitesMenuItemData.Add(staffPrerequisite);
            }

            //Create/display the prerequisite department entries
            for (int deptIndex = 0; deptIndex < prerequisitesData.Departmentsrequired.Length; deptIndex++)
            {
                string currDeptType = prerequisitesData.Departmentsrequired[deptIndex];

                // Department rows are skipped entirely unless either an amount or a level
                // requirement is enabled on the validator.
                if (!_prerequisitesModel.PrerequisiteValidator.IsDeptAmountRequired && !_prerequisitesModel.PrerequisiteValidator.IsDeptLevelRequired)
                {
                    break;
                }

                // Departmentslevelrequired and Departmentsamountrequired are parallel to
                // Departmentsrequired and are read at the same index.
                int currDeptLvlRequirement = prerequisitesData.Departmentslevelrequired[deptIndex];
                DepartmentType deptTypeEnum = (DepartmentType)Enum.Parse(typeof(DepartmentType), currDeptType);

                string deptTypeName = Constants.GetDepartmentLocalizedNameByCategory(deptTypeEnum);
                // If no store offer exists for this type, the lookup returns null and the Iconname
                // access below throws.
                StoreOfferDepartmentsEntriesData departmentStoreOfferData = GetStoreOfferImagePathForDepartmentType(deptTypeEnum);

                DepartmentPrerequisiteDataLogic deptPrerequisite = null;
                // A positive level requirement produces a level row comparing the highest owned
                // level of that type; otherwise the row compares how many departments of that type
                // are owned.
                if (currDeptLvlRequirement > 0)
                {
                    deptPrerequisite = InstantiatePrerequisite(_prerequisiteDepartmentLevel).GetComponent<DepartmentPrerequisiteDataLogic>();
                    // Inserts the localized department name into the level label's {0}
                    // placeholder.
                    string formattedDeptLvlLocKey = string.Format(I2.Loc.ScriptLocalization.Get(c_prerequisiteDeptLevelLocKey), deptTypeName);
                    deptPrerequisite.Initialize(Singleton<ProfileManager>.Instance.GetHighestLevelForDepartmentsOfType(deptTypeEnum), currDeptLvlRequirement,
                                                formattedDeptLvlLocKey, null, departmentStoreOfferData.Iconname, departmentStoreOfferData.Iconbundle);
                    prerequisitesMenuItemData.Add(deptPrerequisite);
                }
                else
                {
                    deptPrerequisite = InstantiatePrerequisite(_prerequisiteDepartment).GetComponent<DepartmentPrerequisiteDataLogic>();
                    deptPrerequisite.Initialize(Singleton<ProfileManager>.Instance.GetTotalDepartmentsOfType(deptTypeEnum), prerequisitesData.Departmentsamountrequired[deptIndex],
                                                deptTypeName, null, departmentStoreOfferData.Iconname, departmentStoreOfferData.Iconbundle);
                    prerequisitesMenuItemData.Add(deptPrerequisite);
                }
            }

            // For each row not yet initialized when reached, the coroutine waits exactly one frame
            // and moves on without re-checking that row.
            foreach (DepartmentPrerequisiteDataLogic menuItem in prerequisitesMenuItemData)
            {
                //if only of the items is still initializing, wait a frame.
                if (menuItem.IsInitialized() == false)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates a prerequisite Data and readjust the UI
    /// </summary>
    /// <param name="prefabToUse">To prefab to be used</param>
    /// <returns>the instantiated prefab</returns>
    private GameObject InstantiatePrerequisite(GameObject prefabToUse)
    {
        // Each clone is parented to the shared anchor, so rows appear in the order they are
        // created: reputation, staff, then departments.
        GameObject createdPrerequisiteData = GameObject.Instantiate(prefabToUse);
        createdPrerequisiteData.transform.SetParent(_prerequisitesAnchor);
        createdPrerequisiteData.transform.localPosition = new Vector3(createdPrerequisiteData.transform.position.x,
                                                                      createdPrerequisiteData.transform.position.y,
                                                                      createdPrerequisiteData.transform.position.z);
        // Resets scale after reparenting so the row is not stretched by the anchor's scale.
        createdPrerequisiteData.transform.localScale = Vector3.one;
        return createdPrerequisiteData;
    }

    /// <summary>
    /// Gets the store offer image path associated with a department
    /// </summary>
    /// <param name="deptType">The department we want </param>
    /// <returns>the store offer department data</returns>
    private StoreOfferDepartmentsEntriesData GetStoreOfferImagePathForDepartmentType(DepartmentType deptType)
    {
        // Returns the first offer in the map whose department type matches; when none matches,
        // FirstOrDefault yields a default pair whose Value is null.
        StoreOfferDepartmentsEntriesData dataToReturn = Singleton<DataManager>.Instance.StoreOfferDepartmentsEntriesDataMap.FirstOrDefault(offer => offer.Value.DEPARTMENTTYPE == deptType).Value;

        return dataToReturn;
    }

    public override void OnBackTransition()
    {
        // When the back button is visible, back plays the accept sound and leaves normally.
        if (_backButtonObj.activeSelf)
        {
            Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_A);
            base.OnBackTransition();
        }
        else if(!Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
        {
            _prerequisitesModel.HospitalController.DisplayExitGamePopUp();
        }
        else
        {
            // With the back button hidden and a pop-up open, the base back transition handles it.
            base.OnBackTransition();
        }
    }
}
