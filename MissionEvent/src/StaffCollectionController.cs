using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows one card per configured staff entry, filters them by category tab, and keeps them ordered
/// by the last chosen sort.
/// </summary>
public class StaffCollectionController : SceneController
{
	/// <summary>
	/// Tab index is cast straight to StaffCategory in SetStaffTab, so reordering this list changes
	/// which category a tab filters.
	/// </summary>
	[Tooltip("List of toggle for each staff category. It MUST be in the same order as the Staff Categories enum. Also, the tab All is equivalent to Category.None")]
	[SerializeField] private List<Toggle> 								_staffTabs 							= new List<Toggle>();
	[SerializeField] private GameObject 								_contentLoading										= null;
	[SerializeField] private UnityEngine.Object 						_staffCardsPrefab									= null;
	[SerializeField] private RectTransform 								_contentAnchor										= null;
	[SerializeField] private GameObject									_noStaffContainer									= null;
	[SerializeField] private RectTransform 								_viewPort											= null;
	[SerializeField] private Camera 									_sceneCamera	            						= null;
	[SerializeField] private Animator 									_sceneAnimator				            			= null;
	[SerializeField] private StaffCollectionSortingButtonLogic 			_sortingButton										= null;
	[SerializeField] private Toggle                                     _sortByUnlockedToggle                               = null;
	[SerializeField] private Toggle                                     _sortByEnergyToggle                                 = null;
	[SerializeField] private Toggle                                     _sortByRarityToggle                                 = null;
	[SerializeField] private Toggle                                     _sortByStatsToggle                                  = null;
	[SerializeField] private Canvas 									_mainCanvas											= null;
	[SerializeField] private Scrollbar 									_scrollBar	          								= null;
	
	
	private StaffCollectionSceneModel 									_staffCollectionModel								= null;

	/// <summary>
	/// Keyed by config entry, so each staff type gets at most one card however often initialization
	/// runs.
	/// </summary>
	private Dictionary<StaffDataEntriesData, StaffInfoCard> 			_staffCardsCreated									= new Dictionary<StaffDataEntriesData, StaffInfoCard>();
	
	/// <summary>
	/// Separate copy so sorting never touches the dictionary; its order is mirrored into sibling
	/// indices.
	/// </summary>
	private List<KeyValuePair<StaffDataEntriesData, StaffInfoCard>>		_staffCardsOrdered									= new List<KeyValuePair<StaffDataEntriesData, StaffInfoCard>>();

	private float														_updateEnergyInfoElapsedTime						= 0f;
	
	/// <summary>
	/// Seconds between periodic energy refreshes while the scene is on top.
	/// </summary>
	private const float													_updateEnergyInfoCycle								= 3f;

	/// <summary>
	/// Each flag holds the direction the next button press will use, not the one on screen. They
	/// start true, so the first press sorts descending.
	/// </summary>
	private bool														_energySortingDescending							= true;
	
	private bool														_raritySortingDescending							= true;
	
	private bool														_statsSortingDescending								= true;
	
	private bool														_availabilitySortingDescending						= true;

	/// <summary>
	/// Set only while checkForEnergyInfoUpdate re-runs a sort, so the current direction is reused
	/// instead of the stored next one.
	/// </summary>
	private bool														_forceLastDirectionOrder							= false;

	private System.Action 												_lastSortingMethodUsed								= null;
	
	
	/// <summary>
	/// Lifecycle of Scene when is about to start. It receives a model to initialize the respective
	/// controller properly.
	/// </summary>
	/// <returns>Iterator with steps.</returns>
	public override IEnumerator InitSequence(SceneModel model)
	{
		// Runs once; later calls keep existing cards and the model captured the first time.
		if (!_isInitialized)
		{
			// Hide Loading Screen.
			Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();

			// Show staff content loading.
			_contentLoading.SetActive(true); 
			
			// Disable the scene animator to avoid issues when instantiating staff cards.
			_sceneAnimator.enabled								= false;
			
			// It is necessary to shrink the view port, otherwise it will add some slots unconditionally to the scroll panel.
			_viewPort.anchorMax 								= new Vector2(1f, 1f);

			// Getting our scene model settings and making sure Hospital controller is still there.
			if (_staffCollectionModel == null)
			{
				_staffCollectionModel							= model as StaffCollectionSceneModel;
			}

			_sceneModel											= model;
			
			// Must run before the button is clicked, since it fetches the Animator the click
			// handlers use.
			_sortingButton.init();
			
			// Initializing all staff members cards.
			yield return StartCoroutine(initializeAllStaff());
			
			// Toggling Hospital scene camera off.
			Singleton<SceneTransitionManager>.Instance.ToggleLastSceneCamera(this, false);

			// Make sure the training cards are visible for this scene.
			_staffCollectionModel.hospitalController.PlayerHudLogic.toggleTrainingCardsInfo(true);
			
			// Zooming out hospital instantly.
			_staffCollectionModel.hospitalController.GridLogic.ZoomOutInstantly();

			// Hide staff content loading.
			_contentLoading.SetActive(false); 
			
			// Re-enabling the scene animator.
			_sceneAnimator.enabled								= true;
			
			// Update and the energy refresh stay idle until this is set.
			_isInitialized										= true;
		}
	}
	
	public override IEnumerator OnPostLoading()
	{
		// Input stays off while the scene is shown, except motion; OnDispose turns it back on.
		Singleton<InputManager>.Instance.DeactivateInput(allowMotion:true);
		
		return base.OnPostLoading();
	}
	
	public override IEnumerator OnDispose()
	{
		Singleton<InputManager>.Instance.ActivateInput();
		
		return base.OnDispose();
	}
	
	public override void OnBackTransition()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		base.OnBackTransition();
		
		Singleton<AnalyticsManager>.Instance.UiElement("SCOL_001");
	}
	
	public override void OnFocus()
	{
		// Refreshes right away when the scene regains focus, then restarts the timer so no second
		// refresh follows at once.
		checkForEnergyInfoUpdate();

		_updateEnergyInfoElapsedTime 						= 0f;
		
		base.OnFocus();
	}

	/// <summary>
	/// Initializing all staff members profile data and cards UI.
	/// </summary>
	private IEnumerator initializeAllStaff()
	{
		ProfileStaffData					staffProfileData							= null;
		int									staffId										= -1;
		bool								isStaffOwned								= false;
		
		StaffDataEntriesData				staffData									= null;

		// Every configured staff type gets a card; owned ones get their profile ID, others -1.
		foreach (KeyValuePair<string, StaffDataEntriesData> staff in Singleton<DataManager>.Instance.StaffConfigurationDataMap)
		{
			staffData										= staff.Value;

			staffProfileData								= Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(staff.Key);

			if (staffProfileData != null)
			{
				isStaffOwned								= true;

				staffId										= staffProfileData.StaffID;
			}
			else
			{
				isStaffOwned								= false;

				staffId										= -1;
			}
			
			initializeStaffCard(staffId, staffData, staffProfileData, isStaffOwned);
		}

		// Runs after all cards exist, since the ordered list is a copy of the dictionary at this
		// moment.
		initializeStaffOrder();
		
		yield return new WaitForEndOfFrame();
		
		// Waiting for all the staff card images to be loaded.
		foreach (KeyValuePair<StaffDataEntriesData, StaffInfoCard> cards in _staffCardsCreated)
		{
			// Each card whose image is not loaded when reached adds one frame of waiting; a card
			// is not rechecked.
			if (!cards.Value.Loader.ImageIsLoaded)
			{
				yield return null;
			}
		}
	}
	
	private void initializeStaffCard(int staffId, StaffDataEntriesData staffData, ProfileStaffData staffProfileData, bool isStaffOwned)
	{
		StaffInfoCard			staffCard											= null;
		
		// Cards that already exist are left untouched, so their ID and ownership are not refreshed
		// here.
		if (!_staffCardsCreated.TryGetValue(staffData, out staffCard))
		{
			// Creating a new staff card if they haven't been created yet.
			GameObject			staffCardObj										= Instantiate(_staffCardsPrefab) as GameObject;
			
			// Parenting the card to our content anchor in the scroll panel.
			staffCardObj.transform.SetParent(_contentAnchor);
			
			// Avoiding unexpected offset errors when adding the new card through an anchor in C#.
			staffCardObj.transform.localPosition				= new Vector3(staffCardObj.transform.position.x, staffCardObj.transform.position.y, staffCardObj.transform.position.z);
			
			staffCardObj.transform.localScale					= Vector3.one;
			
			// Card takes this controller's layer so it renders with the rest of the scene.
			Constants.changeLayersRecursively(staffCardObj.transform, gameObject.layer);
			
			// Getting our staff info card controller.
			staffCard											= staffCardObj.GetComponentInChildren<StaffInfoCard>();
			
			// Set up staff data in this card and don't show its missions. Also passing the main canvas to this card so the divider of missions can be spaced as needed.
			staffCard.SetStaffInfo(staffId, staffData, isStaffOwned, false, _mainCanvas, setHighlightID: true);
			
			// Setting up this card button to open more info of the staff member.
			staffCard.setMoreStaffInfoButton(this, isStaffOwned);

			// Adding to our card collection.
			_staffCardsCreated.Add(staffData, staffCard);
		}
	}

	public StaffInfoCard GetSpecificCreatedCard(string staffTypeID)
	{
		foreach (KeyValuePair<StaffDataEntriesData, StaffInfoCard> card in _staffCardsCreated)
		{
			// Cards without profile data are skipped. Returns the first match, or null.
			if (card.Value.ProfileData != null && card.Value.ProfileData.StaffTypeID == staffTypeID)
			{
				return card.Value;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Update every frame in the life cycle of the scene.
	/// </summary>
	public override void Update()
	{
		// Skips updates while another scene, such as the staff info scene, sits on top, which
		// pauses the energy timer.
		if (!_isInitialized || Singleton<SceneTransitionManager>.Instance.GetLastSceneIndexOnScreen() != _staffCollectionModel.sceneIndex)
		{
			return;
		}
		
		base.Update();

		_updateEnergyInfoElapsedTime							+= Time.deltaTime;
		
		// Regenerating all the staff energy (and their cards) if it's needed.
		if (_updateEnergyInfoElapsedTime >= _updateEnergyInfoCycle)
		{
			checkForEnergyInfoUpdate();

			// Reset to zero rather than reduced by the cycle, so overshoot is dropped: 3.02s
			// elapsed starts the next cycle at 0.
			_updateEnergyInfoElapsedTime						= 0f;
		}
	}

	/// <summary>
	/// Check if it's necessary to update the energy info of the staff. It can be called to avoid UI
	/// delays such as when opening a scene.
	/// </summary>
	public void checkForEnergyInfoUpdate()
	{
		// It's necessary to call this to avoid delay when updating loading the scene UI.
		_staffCollectionModel.hospitalController.StaffEnergyRegenerator.doUpdateStaffEnergy();
		
		bool				reorderStaff										= false;
		
		// Updating all staff cards energy UI with a little optimization of not reordering the list if not necessary.
		for (int index = 0, length = _staffCardsOrdered.Count; index < length; index++)
		{
			// If this card has been updated.
			bool			cardUpdated											= _staffCardsOrdered[index].Value.SetEnergyInfo(false);
			
			if (cardUpdated && !reorderStaff)
			{
				// If the card has been updated and we haven't found any updates in the staff be for, this list needs to be reordered.
				reorderStaff													= true;
			}
		}

		// Without a previous sort there is nothing to re-apply, and cards keep their current
		// order.
		if (reorderStaff && _lastSortingMethodUsed != null)
		{
			_forceLastDirectionOrder											= true;
			// Button handlers flip their flag after sorting. Forcing inverts it back, so the
			// visible direction is reapplied. E.g. a descending energy sort leaves the flag false,
			// and the refresh sorts with !false, descending again.
			_lastSortingMethodUsed();
			_forceLastDirectionOrder											= false;
		}
	}

	public void SetStaffTab(int tabToShow)
	{
		// A toggle turning off in the group also calls this; only the toggle turning on should
		// filter.
		if(!_staffTabs[tabToShow].isOn)
		{
			return;
		}

		_scrollBar.value = 0;

		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		StaffCategory		selectedStaffTab									= (StaffCategory)tabToShow;

		bool 				resultActiveStatus									= false;
		// Stays true only when no card matches the tab, which shows the empty-state container.
		bool				resultEmptyStatus									= true;
		
		foreach (KeyValuePair<StaffDataEntriesData, StaffInfoCard> card in _staffCardsCreated)
		{
			// If we are opening the all tab or the staff category match.
			if (selectedStaffTab == card.Key.STAFFCATEGORY || selectedStaffTab == StaffCategory.NONE)
			{
				resultActiveStatus											= true;
				resultEmptyStatus											= false;
			}
			else
			{
				resultActiveStatus											= false;
			}
			
			card.Value.StaffSlotContainer.gameObject.SetActive(resultActiveStatus);
		}

		if (_noStaffContainer != null)
		{
			_noStaffContainer.SetActive(resultEmptyStatus);
		}

		// Categories not listed below report this fallback event.
		string eventName = "SCOL_000";
		switch(selectedStaffTab)
		{
			case StaffCategory.NONE:
				eventName = "SCOL_002";
				break;
			case StaffCategory.DOCTOR:
				eventName = "SCOL_003";
				break;
			case StaffCategory.NURSE:
				eventName = "SCOL_004";
				break;
			case StaffCategory.SURGEON:
				eventName = "SCOL_005";
				break;
			case StaffCategory.PARAMEDIC:
				eventName = "SCOL_006";
				break;
			case StaffCategory.AUXILIARY:
				eventName = "SCOL_007";
				break;
		}
		Singleton<AnalyticsManager>.Instance.UiElement(eventName);
	}

	private void initializeStaffOrder()
	{
		// Initializing our staff cards ordered list.
		_staffCardsOrdered										= _staffCardsCreated.ToList();

		// Ticks the unlocked sort toggle as the default choice.
		_sortByUnlockedToggle.isOn = true;
	}

	void onSortByCategory()
	{
		// Stored so an energy refresh can re-run the same sort.
		_lastSortingMethodUsed									= onSortByCategory;
		_staffCardsOrdered.Sort((x, y) => StaffSorterLogic.categorySorting(x, y, true));

		CustomSpecialSorting();

		applySorting();
	}

	public void onButtonSortByEnergy()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		onSortByEnergy();

		// Other sorts reset to descending, so switching sort type always starts descending.
		_raritySortingDescending 								= true;
		_statsSortingDescending 								= true;
		_availabilitySortingDescending 							= true;
		
		// Flipped after sorting, so the next press reverses this order.
		_energySortingDescending 								= !_energySortingDescending;
	}

	void onSortByEnergy()
	{
		bool													sortingDescending						= _energySortingDescending;

		if (_forceLastDirectionOrder)
		{
			sortingDescending													= !_energySortingDescending;
		}

		_lastSortingMethodUsed									= onSortByEnergy;
		
		_staffCardsOrdered.Sort((x, y) => StaffSorterLogic.energySorting(x, y, sortingDescending));

		CustomSpecialSorting();

		applySorting();
	}

	public void onButtonSortByRarity()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		onSortByRarity();

		_energySortingDescending 								= true;
		_statsSortingDescending 								= true;
		_availabilitySortingDescending 							= true;
		
		_raritySortingDescending 								= !_raritySortingDescending;
	}
	
	void onSortByRarity()
	{
		bool													sortingDescending						= _raritySortingDescending;

		if (_forceLastDirectionOrder)
		{
			sortingDescending													= !_raritySortingDescending;
		}

		_lastSortingMethodUsed									= onSortByRarity;
		
		_staffCardsOrdered.Sort((x, y) => StaffSorterLogic.raritySorting(x, y, sortingDescending));

		CustomSpecialSorting();

		applySorting();
	}

	public void onButtonSortByStats()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		onSortByStats();

		_energySortingDescending 								= true;
		_raritySortingDescending 								= true;
		_availabilitySortingDescending 							= true;
		
		_statsSortingDescending 								= !_statsSortingDescending;
	}
	
	void onSortByStats()
	{
		bool													sortingDescending						= _statsSortingDescending;

		if (_forceLastDirectionOrder)
		{
			sortingDescending													= !_statsSortingDescending;
		}

		_lastSortingMethodUsed									= onSortByStats;
		
		_staffCardsOrdered.Sort((x, y) => StaffSorterLogic.statsSorting(x, y, sortingDescending));

		CustomSpecialSorting();

		applySorting();
	}

	public void onButtonSortByAvailability()
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		onSortByAvailability();

		_energySortingDescending 								= true;
		_raritySortingDescending 								= true;
		_statsSortingDescending 								= true;
		
		_availabilitySortingDescending 							= !_availabilitySortingDescending;
	}
	
	void onSortByAvailability()
	{
		bool													sortingDescending						= _availabilitySortingDescending;

		if (_forceLastDirectionOrder)
		{
			sortingDescending													= !_availabilitySortingDescending;
		}

		_lastSortingMethodUsed									= onSortByAvailability;
		
		_staffCardsOrdered.Sort((x, y) => StaffSorterLogic.availabilitySorting(x, y, sortingDescending));

		CustomSpecialSorting();

		applySorting();

	}

	/// <summary>
	/// During these guided steps the card with this type ID is put first after every sort. Cards
	/// without profile data never match, and FindIndex gives -1 when none do.
	/// </summary>
	void CustomSpecialSorting()
	{
		if(Singleton<GodBoxManager>.Instance.CurrentGodBoxID == GodBoxID.StaffTrainingButton ||
		   Singleton<GodBoxManager>.Instance.CurrentGodBoxID == GodBoxID.StaffInfoButton
		  )
		{
			int nurseBarryIndex = _staffCardsOrdered.FindIndex(x => x.Value.ProfileData != null && x.Value.ProfileData.StaffTypeID == "Nurse_Barry");
			if (nurseBarryIndex >= 0)
			{
				MoveItemAtIndexToFront(ref _staffCardsOrdered, nurseBarryIndex);
			}
		}
	}

	void applySorting()
	{
		int index = 0;
		foreach(KeyValuePair<StaffDataEntriesData, StaffInfoCard> pair in _staffCardsOrdered)
		{
			// Child order in the layout group follows the sorted list.
			pair.Value.StaffSlotContainer.SetSiblingIndex(index);
			index++;
		}

		// Force them to update their order in the UI.
		LayoutRebuilder.ForceRebuildLayoutImmediate(_contentAnchor);
	}

	/// <summary>
	/// E.g. [A, B, C] with index 2 becomes [C, A, B]. The rest keep their relative order.
	/// </summary>
	static void MoveItemAtIndexToFront<T>(ref List<T> list, int index)
	{
		T itemToMove = list[index];

		list.RemoveAt(index);
		list.Insert(0, itemToMove);
	}

	/// <summary>
	/// Displays the satff more info scene.
	/// </summary>
	/// <param name="staffId">Staff identifier.</param>
	public void displayStaffMoreInfoScene(int staffId)
	{
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		StartCoroutine(LoadStaffInfoScene(staffId));
	}

	private IEnumerator LoadStaffInfoScene(int staffId)
	{
		StaffMoreInfoSceneModel model = new StaffMoreInfoSceneModel();
		model.staffId = staffId;
		model.hospitalController = _staffCollectionModel.hospitalController;
		// Added on top of this scene, so Update pauses until it is gone.
		yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StaffInfoScene, model));
	}
}
