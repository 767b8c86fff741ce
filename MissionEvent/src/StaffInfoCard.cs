/*
 * Fills a staff card UI from a static staff data entry and, when the local profile has one, that
 * staff's profile data. SetStaffInfo is the entry point: it caches the id, profile and entry,
 * writes name, profession and rarity, computes training-stat levels for owned staff, starts an
 * image load and draws energy. Per-stat results are kept in lists indexed by the TrainingItemTypes
 * value, which the getters read and TrainingStaffUpgrade refreshes after raising profile points.
 * SetCardFlip fires a sound and an animator trigger once per card, and Update hides the container
 * when it leaves the screen horizontally, but only if a canvas was passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class StaffInfoCard : MonoBehaviour
{
	#region Inspector Variables
	
	[Header( "Staff Slot Management" )]
	public Transform StaffSlotContainer = null;	    							// Parent Object containing the references to the staff slot game objects

	[Header("Information displayed on card")]
	public Image CharacterImg;												   // This should be the same across all card layers, so we don't need to re-create them.
	public Image Rarity;
	public Image RarityBackground;
	public Text Name;
	public Text Profession;

	public Text SkillTextValue;
	public Slider SkillValue;
	
	public Text EmpathyTextValue;
	public Slider EmpathyValue;
	
	public Text DedicationTextValue;
	public Slider DedicationValue;

	[Tooltip("Follows the same order as the TrainingItemTypes Enum: Skill, Dedication & Empathy")]
	public Text[] CurrentTrainingStatBoostText = null;
	
	public Slider EnergyProgressbar;
	public Image EnergyProgressbarImage;
	public Text EnergyTextValue;
	public Text EnergyTextValueEditModeHUD;

	// Passive skill information
	public GameObject PassiveSkillContainer = null;

	// Image configuration
	[Header("Image configuration")]
	public bool DisplayLargeCharacterImg = true;
	public bool UseAtlas = false;

	// Animation
	[Header("Animation")]
	public Animator Animator = null;										   // Animator for the card interact animation (flip logic)
	
	// Buttons
	[Header("Buttons")]
	public GameObject ButtonsAssign = null;
	public GameObject ButtonsAssignHighlight = null;
	public GameObject ButtonsReassign = null;
	public GameObject ButtonAssigned = null;
	public Button ButtonStaffMoreInfoScene = null;
	
	[Header("Duplicated Object for Training Cards")]
	[SerializeField] private GameObject _duplicatedObj = null;
	/// <summary>
	/// Returned by ActivataDuplicatedGroup whether or not _duplicatedObj is assigned.
	/// </summary>
	[SerializeField] private Transform _trainingCardContainerTransform = null;
	
	[Header("FTUE Management")]
	[SerializeField] private ElementsToDeactivateByMainThread[] _gameObjectsToDeactivateByMainThread;
	
	#endregion
	
	#region Public Variables
	
	/// <summary>
	/// Joins the rounded-up current and max energy, for example "8/10".
	/// </summary>
	public const string c_EnergySeparator = "/";

	[Header("Container")]
	public RectTransform _container;

	public Func<int, bool> onAssign;
	//on success delegate (cardIndex)
	public Action<int> onReassign;

	#endregion

	#region Getters/Setters
	
	public int StaffID
	{
		get { return _staffId; }
	}
	
	public AssetLoaderAsyncOperation Loader 
	{
		get { return _loader; }
	}

	public ProfileStaffData ProfileData 
	{
		get { return _profileData; }
	}

	#endregion
	
	#region Private Variables

	private const string c_unavailableStaffLocKey = "StaffInfo/Staff_Collection_Unavailable";
	public const string c_levelLabel = "General/LVL_Label";

	private int _staffId = 0;
	private AssetLoaderAsyncOperation _loader = null;

	private StaffCollectionController _collectionController = null;
	private ProfileStaffData _profileData = null;
	private StaffDataEntriesData _staffDataEntry;
	
	/// <summary>
	/// The four lists are pre-filled with Max zeros so the code can assign by (int)type without
	/// Add; entries stay zero until setLevelInfoForTrainingStat or initPointsToReachMaxLevel writes
	/// them.
	/// </summary>
	private List<int> _currentLevelForTrainingStats = new List<int>(new int[(int)TrainingItemTypes.Max]);
	private List<float> _currentLevelPointsForTrainingStats = new List<float>(new float[(int)TrainingItemTypes.Max]);
	private List<float> _pointsForNextLevelForTrainingStats = new List<float>(new float[(int)TrainingItemTypes.Max]);
	/// <summary>
	/// Filled only by initPointsToReachMaxLevel, so that must run before TrainingStaffUpgrade, or
	/// every upgrade is capped at zero points.
	/// </summary>
	private List<float> _pointsForMaxLevelForTrainingStats = new List<float>(new float[(int)TrainingItemTypes.Max]);
	
	/// <summary>
	/// Energy values last drawn, compared by SetEnergyInfo to skip an unchanged redraw.
	/// </summary>
	private float _energyCurrentOnLastStep = 0f;
	private float _energyMaxOnLastStep = 0f;
	
	private bool _useEditModeHUDForEnergy = false;

	/// <summary>
	/// Set once the flip trigger fires; from then on SetCardFlip returns at once.
	/// </summary>
	private bool _hasFlippedCard = false;
	private bool _isInitialized = false;
	/// <summary>
	/// Cleared on each SetStaffInfo and set by ActivataDuplicatedGroup; it picks the duplicate or
	/// reveal sound in SetCardFlip.
	/// </summary>
	private bool _isNextRecruitmentDuplicated = false;
	private Canvas _mainCanvas = null;
	
	[SerializeField]
	private ButtonHighlightController _occupiedHighlightController = null;
	
	#endregion
	
	#region Public Methods

	public void SetStaffInfo(int staffId, StaffDataEntriesData staffData, bool isStaffOwned = true, bool useEditModeHUDForEnergy = false, Canvas mainCanvas = null, bool setHighlightID = false)
	{
		// Kept false during setup so SetEnergyInfo skips its unchanged-energy early return and
		// applies the edit-mode HUD toggle; set back to true at the end.
		_isInitialized = false;
		_mainCanvas = mainCanvas;
		_staffId = staffId;
		// The following code checks this for null and falls back to the static entry's values.
		_profileData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID(_staffId);
		_staffDataEntry = staffData;
		_isNextRecruitmentDuplicated = false;

		if(setHighlightID)
		{
			_occupiedHighlightController.Initialize(staffData.Stafftypeid);
		}

		
		// Passed to SetEnergyInfo as fromRecruitmentScreen, so after the gacha scene energy is
		// taken from the static entry and not the profile.
		var isLastSceneGacha = Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() == SceneIndexEnum.GachaScene;
		if (Name != null)
		{
			if (isStaffOwned)
			{
				Name.text = I2.Loc.ScriptLocalization.Get(_staffDataEntry.Namelocalizedkey);
			}
			else
			{
				Name.text = I2.Loc.ScriptLocalization.Get(c_unavailableStaffLocKey);
			}
		}
		
		if (Profession != null)
		{
			Profession.text = I2.Loc.ScriptLocalization.Get(ProfileStaffData.GetLocalizationKeyForStaffCategory(_staffDataEntry.STAFFCATEGORY));
		}

		// Unowned staff skip level computation, leaving the stat lists, sliders and labels as they
		// were.
		if (isStaffOwned)
		{
			setLevelInfoForAllTrainingStats();
		}

		
		
		if (CharacterImg != null)
		{
			if (isStaffOwned)
			{
				CharacterImg.color = Color.white;
			}
			else
			{
				CharacterImg.color = Singleton<StaffInfoConfigManager>.Instance.UnavailableStaffColor;
			}
			
			string filename = string.Empty;
			string bundleName = string.Empty;
			
			// A new loader component is added to this GameObject on each call, and Loader returns
			// the latest one.
			_loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
			
			// The large photo wins over UseAtlas, so UseAtlas only matters when
			// DisplayLargeCharacterImg is false; otherwise the efficiency icon is used.
			if (DisplayLargeCharacterImg)
			{
				filename = _staffDataEntry.Photoassetname;
				bundleName = _staffDataEntry.Photoassetabpackage;
			}
			else if (UseAtlas)
			{
				filename = _staffDataEntry.Staffcollectioniconname;
				bundleName = _staffDataEntry.Staffcollectioniconabpackage;
			}
			else
			{
				filename = _staffDataEntry.Efficiencyiconassetname;
				bundleName = _staffDataEntry.Efficiencyiconabpackage;
			}
			
			_loader.LoadAssetIntoImage(CharacterImg, filename, bundleName);
		}

		if (Rarity != null)
		{
			Rarity.color = Singleton<StaffInfoConfigManager>.Instance.GetColorForStaffRank(staffData.STAFFRANK);
		}
		
		if (RarityBackground != null)
		{
			// NONE rank hides the background entirely instead of tinting it.
			if (staffData.STAFFRANK == StaffRank.NONE)
			{
				RarityBackground.gameObject.SetActive(false);
			}
			else 
			{
				RarityBackground.gameObject.SetActive(true);
				RarityBackground.color = Singleton<StaffInfoConfigManager>.Instance.GetColorForStaffRank(staffData.STAFFRANK);
			}
		}
		
		if (PassiveSkillContainer != null)
		{
			PassiveSkillContainer.SetActive(false);
		}
		
		_useEditModeHUDForEnergy = useEditModeHUDForEnergy;
		SetEnergyInfo(isLastSceneGacha);
		// The animator stays disabled after setup until forceShowCardFront enables it.
		ToggleAnimation(false);
		
		for (int i = 0; i < _gameObjectsToDeactivateByMainThread.Length; i++)
		{
			_gameObjectsToDeactivateByMainThread[i].TryToDeactivate();
		}
		_isInitialized = true;
	}
	
	
	public void forceShowCardFront()
	{
		Animator.enabled = true;
		Animator.SetTrigger("forceCardEnd");
	}

	public bool SetEnergyInfo(bool fromRecruitmentScreen = false)
	{
		float currentValue;
		float maxValue;
		
		// Profile energy is used only for a staff with profile data outside the recruitment flow.
		if (_profileData != null && !fromRecruitmentScreen)
		{
			currentValue = _profileData.EnergyCurrentFloat;
			maxValue = _profileData.EnergyMaximumFloat; 
		}
		else
		{
			// Builds energy from static data: the dedication level for the entry's base dedication
			// points gives a boost that is added to base energy, and max equals current so the bar
			// reads full. With base 10 and a boost of 2 the card shows "12/12".
			float energyToAdd = 0f;
			float currentValueOfPointsToReachNextLevel = 0f;
			float pointsToReachNextLevelForTrainingStats = 0f;
		
			float dedicationPoints = _staffDataEntry.Dedication;
			
			int dedicationCurrentLevel = Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType
				( _staffDataEntry, TrainingItemTypes.Dedication, dedicationPoints
				, out currentValueOfPointsToReachNextLevel, out pointsToReachNextLevelForTrainingStats);

			energyToAdd = Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_staffDataEntry.Stafftypeid, TrainingItemTypes.Dedication, dedicationCurrentLevel);
			
			currentValue = _staffDataEntry.Energybase + energyToAdd;
			maxValue = currentValue;
		}
		
		float currentFactor = currentValue / maxValue;

		// Only on the first call during SetStaffInfo is the edit-mode label shown and the normal
		// label hidden.
		if(!_isInitialized && _useEditModeHUDForEnergy)
		{
			if (EnergyTextValueEditModeHUD != null)
			{
				EnergyTextValueEditModeHUD.gameObject.SetActive(true);	
			}
			
			if (EnergyTextValue != null)
			{
				EnergyTextValue.gameObject.SetActive(false);	
			}
		}

		if (EnergyProgressbar != null)
		{
			//we don't need to refresh if the energy is the same of the last compute
			if ((_isInitialized) && (currentValue == _energyCurrentOnLastStep) && (maxValue == _energyMaxOnLastStep))
			{
				return false;
			}
			
			EnergyProgressbar.value = currentFactor;
			
			if (EnergyProgressbarImage != null)
			{
				EnergyProgressbarImage.color = GetColorForCurrentEnergy(currentFactor);
			}	
		}
		
		
		// Both values are rounded up, so 7.2 of 10 shows as "8/10".
		string energyText = Mathf.Ceil(currentValue) + c_EnergySeparator + Mathf.Ceil(maxValue);
		if (_useEditModeHUDForEnergy)
		{
			if (EnergyTextValueEditModeHUD != null)
			{
				EnergyTextValueEditModeHUD.text = energyText;
			}	
		}
		else
		{
			if (EnergyTextValue != null)
			{
				EnergyTextValue.text = energyText;
			}
		}
		
		_energyCurrentOnLastStep = currentValue;
		_energyMaxOnLastStep = maxValue;
		
		return true;
	}
	
	private Color GetColorForCurrentEnergy(float currentEnergyFactor)
	{
		// Thresholds are tested from high to low, so a factor at or above the high minimum never
		// falls to medium. With a high minimum of 0.7 and a medium minimum of 0.3, a factor of 0.5
		// gives the medium colour.
		if (currentEnergyFactor >= Singleton<StaffInfoConfigManager>.Instance.EnergyStateHighMinFactor)
		{
			return Singleton<StaffInfoConfigManager>.Instance.EnergyHighColor;
		}
		else if (currentEnergyFactor >= Singleton<StaffInfoConfigManager>.Instance.EnergyStateMedMinFactor)
		{
			return Singleton<StaffInfoConfigManager>.Instance.EnergyMediumColor;
		}
		else
		{
			return Singleton<StaffInfoConfigManager>.Instance.EnergyLowColor;
		}
	}
	
	private void setLevelInfoForAllTrainingStats()
	{
		foreach (TrainingItemTypes type in Enum.GetValues(typeof(TrainingItemTypes)))
		{
			// Max marks the count of stats, not a real stat, so it is skipped.
			if (type == TrainingItemTypes.Max)
			{
				continue;
			}
			
			setLevelInfoForTrainingStat(type);
		}
	}
	
	private void setLevelInfoForTrainingStat(TrainingItemTypes trainingStat)
	{
		float totalCollectedPointsForTrainingStats = getTotalCollectedPointsForTrainingStat(trainingStat);
		
		float currentValueOfPointsToReachNextLevelForTrainingStats = 0f;
		float pointsToReachNextLevelForTrainingStats = 0f;
		// DataManager returns the level for the total points and gives back, through out values,
		// the progress inside that level and the points that level needs.
		int currentLevel = Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType
			( _staffDataEntry, trainingStat, totalCollectedPointsForTrainingStats
			, out currentValueOfPointsToReachNextLevelForTrainingStats, out pointsToReachNextLevelForTrainingStats);
		
		int intTrainingStat = (int)trainingStat;
		_currentLevelForTrainingStats[intTrainingStat] = currentLevel;
		_currentLevelPointsForTrainingStats[intTrainingStat] = currentValueOfPointsToReachNextLevelForTrainingStats;
		_pointsForNextLevelForTrainingStats[intTrainingStat] = pointsToReachNextLevelForTrainingStats;
		
		// Labels are redrawn from the lists just written, so they always match the stored level.
		updateTrainingStatLabels(trainingStat);
	}

	public void initPointsToReachMaxLevel()
	{
		foreach (TrainingItemTypes type in Enum.GetValues(typeof(TrainingItemTypes)))
		{
			if (type == TrainingItemTypes.Max)
			{
				continue;
			}

			// Total points a stat can hold at max level for this staff rank, used as the upgrade
			// cap.
			_pointsForMaxLevelForTrainingStats[(int)type] = Singleton<DataManager>.Instance.getTotalPointsForMaxStaffTrainingStat(_staffDataEntry.STAFFRANK, type);
		}
	}
	
	public int getCurrentLevelForTrainingStat(TrainingItemTypes trainingType)
	{
		return _currentLevelForTrainingStats[(int)trainingType];
	}
	
	/// <summary>
	/// With no profile the static entry's points are returned, and any other type gives 0.
	/// </summary>
	public float getTotalCollectedPointsForTrainingStat(TrainingItemTypes trainingType)
	{
		if (_profileData != null)
		{
			return _profileData.getTotalCollectedPointsForTrainingStat(trainingType);
		}
		else
		{
			switch (trainingType)
			{
			case TrainingItemTypes.Skill: 
				return _staffDataEntry.Skill;
			case TrainingItemTypes.Empathy: 
				return _staffDataEntry.Empathy;
			case TrainingItemTypes.Dedication: 
				return _staffDataEntry.Dedication;
			}
			
			return 0f;
		}
	}
	
	public float getCurrentProgressionPointsForTrainingStat(TrainingItemTypes trainingType)
	{
		return _currentLevelPointsForTrainingStats[(int)trainingType];
	}
	
	public float getPointsForNextLevelForTrainingStats(TrainingItemTypes trainingType)
	{
		return _pointsForNextLevelForTrainingStats[(int)trainingType];
	}

	public float getPointsForMaxLevelForTrainingStats(TrainingItemTypes trainingType)
	{
		return _pointsForMaxLevelForTrainingStats[(int)trainingType];
	}

	public bool hasTrainingStatAtMaxLevel(TrainingItemTypes trainingType)
	{
		// Max level is reached only on an exact match with the rank's max level for that stat.
		return _currentLevelForTrainingStats[(int)trainingType] == Singleton<DataManager>.Instance.getMaxLevelForRankAndTrainingStat(_staffDataEntry.STAFFRANK, trainingType);
	}
	
	private void updateTrainingStatLabels(TrainingItemTypes trainingStat)
	{
		int intTrainingStat = (int)trainingStat;
		float currentValueOfPointsToReachNextLevelForTrainingStats = 
			_currentLevelPointsForTrainingStats[intTrainingStat];
		
		float pointsToReachNextLevelForTrainingStats = 
			_pointsForNextLevelForTrainingStats[intTrainingStat];

		Slider sliderToUse = null;
		Text textToUse = null;
		
		switch (trainingStat)
		{
		case TrainingItemTypes.Skill: 
			sliderToUse = SkillValue;
			textToUse = SkillTextValue;
			break;
		case TrainingItemTypes.Empathy: 
			sliderToUse = EmpathyValue;
			textToUse = EmpathyTextValue;
			break;
		case TrainingItemTypes.Dedication: 
			sliderToUse = DedicationValue;
			textToUse = DedicationTextValue;
			break;
		}
		
		if (sliderToUse != null)
		{
			// Fill is the progress within the current level, for example 30 of 120 points gives
			// 0.25.
			sliderToUse.value = currentValueOfPointsToReachNextLevelForTrainingStats / pointsToReachNextLevelForTrainingStats;
		}
		
		if (textToUse != null)
		{
			textToUse.text = I2.Loc.ScriptLocalization.Get(c_levelLabel)  +  _currentLevelForTrainingStats[intTrainingStat].ToString();
		}
		
		// Dedication shows its boost as "+N" energy, while the other stats show a percentage, for
		// example a boost of 0.15 becomes "15%".
		if (CurrentTrainingStatBoostText.Length > 0)
		{
			bool isEnergyStat = (trainingStat == TrainingItemTypes.Dedication) ? true : false;
			string symbolToInsertBeforeValue = string.Empty;
			string symbolToInsertAfterValue = string.Empty;
			float valueToDisplay = getCurrentLevelBoostForTrainingStat(trainingStat);
			
			if (!isEnergyStat)
			{
				valueToDisplay = getCurrentLevelBoostForTrainingStat(trainingStat) * 100;
				symbolToInsertAfterValue = "%";
			}
			else 
			{
				symbolToInsertBeforeValue = "+";
			}
			CurrentTrainingStatBoostText[intTrainingStat].text = symbolToInsertBeforeValue + valueToDisplay.ToString() + symbolToInsertAfterValue;
		}
	}

	/// <summary>
	/// Reads _profileData.StaffTypeID, so it needs profile data; updateTrainingStatLabels calls it
	/// whenever the boost text array is non-empty.
	/// </summary>
	public float getCurrentLevelBoostForTrainingStat(TrainingItemTypes trainingStat)
	{
		//those values are used to display the current level boost, then that's why they are ALL based on the current level from that specific staff.
		return Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_profileData.StaffTypeID, trainingStat, _currentLevelForTrainingStats[(int)trainingStat]);
	}
	
	
	/// <summary>
	/// At max level there is no next boost, so 0 is returned instead of looking up a level past the
	/// cap.
	/// </summary>
	public float getNextLevelBoostForTrainingStat(TrainingItemTypes trainingStat)
	{
		if (hasTrainingStatAtMaxLevel(trainingStat))
		{
			return 0f;
		}
		else
		{
			return Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(_profileData.StaffTypeID, trainingStat, 
			                                                                    _currentLevelForTrainingStats[(int)trainingStat] + 1);
		}
	}
	
	/// <summary>
	/// Turns on the duplicate group and marks the card as a duplicate so the flip plays the
	/// duplicate sound. The training container is returned even when there is no duplicate object.
	/// </summary>
	public Transform ActivataDuplicatedGroup()
	{
		if (_duplicatedObj != null)
		{
			_duplicatedObj.SetActive(true);
			_isNextRecruitmentDuplicated = true;
		}
		
		return _trainingCardContainerTransform;
	}

	#endregion

	#region Public methods used as Button OnClick
	
	/// <summary>
	/// Stores the controller that the more-info button click uses. The button is interactable only
	/// for owned staff.
	/// </summary>
	public void setMoreStaffInfoButton(StaffCollectionController collectionController, bool isStaffOwned) 
	{
		_collectionController = collectionController;
		if (ButtonStaffMoreInfoScene != null)
		{
			ButtonStaffMoreInfoScene.interactable = isStaffOwned;
		}
	}
	#endregion
	
	#region Animation
	
	public void ToggleAnimation(bool enable)
	{
		if (Animator != null)
		{
			Animator.enabled = enable;
		}
	}
	#endregion
	#region OnButtonClick
	/// <summary>
	/// Without a controller set by setMoreStaffInfoButton, the click only logs an error.
	/// </summary>
	public void onStaffMoreInfoSceneButtonClick()
	{
		if (_collectionController != null)
		{
			_collectionController.displayStaffMoreInfoScene(_staffId);
		}
		else
		{
			GameLog.LogError("StaffInfoCard - onStaffMoreInfoSceneButtonClick(): trying to go to staff more info scene when the collection controller is null.");
		}
	}
	#endregion
	
	#region Efficiency Simulator
	
	/// <summary>
	/// Adds points to the profile stat, capped at the max-level total. With 90 skill points, 20
	/// added and a cap of 100, the result is 100. Without profile data nothing happens.
	/// </summary>
	public void TrainingStaffUpgrade(TrainingItemTypes type, float amount)
	{
		if (_profileData != null)
		{
			switch (type)
			{
				case TrainingItemTypes.Skill:
					_profileData.Skill = Mathf.Min(_profileData.Skill + amount, getPointsForMaxLevelForTrainingStats(type));
					updateTrainingStatLabels(TrainingItemTypes.Skill);
					break;
				case TrainingItemTypes.Empathy:
					_profileData.Empathy = Mathf.Min(_profileData.Empathy + amount, getPointsForMaxLevelForTrainingStats(type));
					updateTrainingStatLabels(TrainingItemTypes.Empathy);
					break;
				case TrainingItemTypes.Dedication:
					// A dedication change also raises the profile's max energy, and SetEnergyInfo
					// then redraws energy from the profile.
					_profileData.Dedication = Mathf.Min(_profileData.Dedication + amount, getPointsForMaxLevelForTrainingStats(type));
					updateTrainingStatLabels(TrainingItemTypes.Dedication);
					_profileData.updateStaffEnergyMax(false);
					SetEnergyInfo();
					break;
			}

			// Recomputes the level from the new points and redraws the labels with it, since the
			// earlier label update still used the old level.
			setLevelInfoForTrainingStat(type);
		}
	}
	
	#endregion
	#region Card flip animation
	
	/// <summary>
	/// The flip fires only once, and only with an Animator; without one the flag stays false and a
	/// later call can still flip.
	/// </summary>
	public void SetCardFlip()
	{
		if (_hasFlippedCard)
		{
			return;
		}
		
		if (Animator != null)
		{
			var audioType = _isNextRecruitmentDuplicated ? 
			   AudioEventsType.GachaCardDuplicate : AudioEventsType.GachaCardReveal;
			
			Singleton<AudioManager>.Instance.PlaySFX(audioType, false, AudioEventsType.None, false, false);
			
			Animator.SetTrigger("cardSelected");
			_hasFlippedCard = true;
		}
	}
	#endregion
	
	#region Culling operator for AR
	/// <summary>
	/// Each frame with a canvas, the card's left corner (index 0) and right corner (index 3) are
	/// projected through the canvas camera. The container stays active while any part spans the
	/// screen width, that is while the right edge x is at or above 0 and the left edge x is at or
	/// below Screen.width. Vertical position is not tested.
	/// </summary>
	private void Update()
	{
		if (_mainCanvas != null)
		{
			Vector3[] cornersOfContainer = new Vector3[4];
			_container.GetWorldCorners(cornersOfContainer);
			
			var bottomLeftScreenPoint = _mainCanvas.worldCamera.WorldToScreenPoint(cornersOfContainer[0]);
			var topRightScreenPoint = _mainCanvas.worldCamera.WorldToScreenPoint(cornersOfContainer[3]);
			
			var isCardInScreenWorldspace = topRightScreenPoint.x >= 0 && bottomLeftScreenPoint.x <= Screen.width;
			
			_container.gameObject.SetActive(isCardInScreenWorldspace);	
			
		}
	}
	#endregion
}
