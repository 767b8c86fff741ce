/*
 * Runs the recruitment folder scene. InitSequence takes a scene model, or builds one by picking a
 * random gacha table and a weighted reward, and InitializeProfileData turns the reward's parallel
 * item arrays into queued card-building actions. OnUnboxRecruitmentItem runs those actions, which
 * fill pivot slots in order as counted by _numStaffUnboxed. It then hides the unused slots and
 * starts the folder-open animation. Animator state behaviours call OnFolderAnimationReady and
 * OnCardFlipReady, and when the flip count reaches the filled-slot count the back and staff
 * collection buttons appear. OnBackTransition uses the same counters to choose between unboxing,
 * forcing every flip, and leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GetStaffCardToInstantiate picks an entry by the rank's integer value and never reads
/// RankForCard, so the array must be ordered by StaffRank value.
/// </summary>
[Serializable]
public class CardByRarityConfig {
	public StaffRank RankForCard;
	public GameObject CardPrefabToUse;
}

public class StoreRecruitmentController : SceneController {
	/// <summary>
	/// Number of card pivot slots. Reward entries past this count are dropped, and slots past the
	/// filled count are hidden on unboxing.
	/// </summary>
	public const int GACHA_ENTRIES_AMOUNT = 3;

	#region Serialized Fields

	[SerializeField] private GameObject _backButton;
	[SerializeField] private GameObject _staffCollectionButton;
	[SerializeField] private GameObject _openBoxButton;

	/// <summary>
	/// Cards are parented to the pivot at index _numStaffUnboxed, so all GACHA_ENTRIES_AMOUNT
	/// pivots must be assigned.
	/// </summary>
	[SerializeField] private Transform[] _cardsPivotTransform = new Transform[GACHA_ENTRIES_AMOUNT];
	[SerializeField] private GameObject _boxContainer;
	[SerializeField] private Animator _boxAnimator;
	[SerializeField] Image _folderFrontImage;
    [SerializeField] Image _folderBackImage;
	/// <summary>
	/// UpdateBoxContainer indexes this by the integer value of the model's gachaBoxRank and keeps
	/// the current sprite when the array is too short for that index.
	/// </summary>
	[SerializeField, Tooltip("The configuration should be in the same order as the gacha rank enum: "
			   + "idx 0 = Gold. Idx 1 = Silver. Idx 2 = Normal."
					 )] 
	Sprite[] _folderFrontTextureByGachaRank;
	[SerializeField, Tooltip("The configuration should be in the same order as the gacha rank enum: "
			   + "idx 0 = Gold. Idx 1 = Silver. Idx 2 = Normal."
					 )] 
	Sprite[] _folderBackTextureByGachaRank;

	/// <summary>
	/// Indexed directly by the integer value of a staff card's STAFFRANK.
	/// </summary>
	[SerializeField] private CardByRarityConfig[] _staffCardsPrefab;
	[SerializeField] private GameObject _currencyCardPrefab;
	[SerializeField] private GameObject _consumableCardPrefab;
	[SerializeField] private GameObject _trainingCardPrefab;
	[SerializeField] private GameObject _researchResourceCardPrefab;
	[SerializeField] private GameObject _duplicatedTrainingCardPrefab;
	#endregion

	private StoreRecruitmentSceneModel _storeRecruitmentModel;
	private List<StaffInfoCard> _staffCardsInScreen = new List<StaffInfoCard>();
	private List<GachaBaseCardLogic> _itemCardsInScreen = new List<GachaBaseCardLogic>();
	/// <summary>
	/// Filled by InitializeProfileData and run in list order on unboxing. That order decides which
	/// pivot slot each card lands in.
	/// </summary>
	private List<Action> _cardsUnboxingActions = new List<Action>();

	/// <summary>
	/// Reset to false by UpdateBoxContainer(true) and set to true once unboxing starts. It makes
	/// unboxing run only once.
	/// </summary>
	private bool _isRecruitmentUnboxed = false;
	/// <summary>
	/// Counts filled pivot slots, item cards included. A duplicated staff card and its training
	/// card share one slot.
	/// </summary>
	private int _numStaffUnboxed = 0;
	/// <summary>
	/// Counts flip reports from the animator. When it equals _numStaffUnboxed, every card counts as
	/// revealed.
	/// </summary>
	private int _cardsFlipped = 0;

	/// <summary>
	/// Set by a duplicated staff card. The next SetTrainingItemConfig nests its card here instead
	/// of in a pivot, then clears it.
	/// </summary>
	private Transform _staffDuplicatedTrainingCardContainer;
	private DateTime _tutorialStepStartTime = DateTime.MinValue;
	/// <summary>
	/// Records that init hid the HUD buttons, so leaving, opening staff collection, or destroy can
	/// show them again.
	/// </summary>
	private bool _hudButtonsToggled = false;

	/// <summary>
	/// Runs at most once, guarded by _isInitialized. It has no yield before the end, so all setup
	/// finishes on the first step of the coroutine.
	/// </summary>
	public override IEnumerator InitSequence(SceneModel model) {
		if(!this._isInitialized) {
			if(model == null) {
				var recruitmentModel = new StoreRecruitmentSceneModel();

				// Randomly retrieve one of the possible gacha rewards.
				GachaWeightedListLogic gachaList = new GachaWeightedListLogic();
                // The table keys are copied into an array so one can be picked uniformly.
                // Random.Range with ints excludes the upper bound, so with 3 tables the result is
                // 0, 1 or 2.
                string[] multipleGacha = new string[Singleton<DataManager>.Instance.GachaInstancesData.Count];
                Singleton<DataManager>.Instance.GachaInstancesData.Keys.CopyTo(multipleGacha, 0);
				int randomGacha = UnityEngine.Random.Range(0, multipleGacha.Length);

				// The weighted pick is an index into the chosen table's Rewardidlist. The id at
				// that index then keys RewardInstancesData.
				var rewardIndex = gachaList.GetGachaIndexByWeight(Singleton<DataManager>.Instance.GachaInstancesData[multipleGacha[randomGacha]]);
				string rewardId = Singleton<DataManager>.Instance.GachaInstancesData[multipleGacha[randomGacha]].Rewardidlist[rewardIndex];
				recruitmentModel.rewardInstanceData = Singleton<DataManager>.Instance.RewardInstancesData[rewardId];

				recruitmentModel.isGachaPurchase = false;
				model = recruitmentModel;
			}
			this._sceneModel = model;
			// Every later step dereferences this cast, so a passed model must be a
			// StoreRecruitmentSceneModel.
			this._storeRecruitmentModel = this._sceneModel as StoreRecruitmentSceneModel;

			this.ToggleBackButton(false);
			this.ToggleStaffCollectionButton(false);
			this._openBoxButton.SetActive(true);
			// This comes before InitializeProfileData: it sets the folder sprites for the box rank
			// and clears the unboxed flag before any card action is queued.
			this.UpdateBoxContainer(true);
			this.InitializeProfileData();

			// Buttons are hidden only if they were showing, and the flag remembers to bring them
			// back.
			if(this._storeRecruitmentModel.hospitalController != null && this._storeRecruitmentModel.hospitalController.PlayerHudLogic.AreButtonsToggle) {
				this._hudButtonsToggled = true;
				this._storeRecruitmentModel.hospitalController.PlayerHudLogic.ToggleButtons(false);
			}

			Singleton<ProfileManager>.Instance.SaveProfile(true);

			// The start time is kept only when tutorial step tracking is allowed.
			// checkForTutorialStepEvent later subtracts it from the current time.
			if(Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil()) {
				this._tutorialStepStartTime = Singleton<TimeManager>.Instance.CurrentTime;
			}
            
            Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
			Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.FolderMovement);

			this._isInitialized = true;
		}
		yield break;
	}

	/// <summary>
	/// Toggles the back button.
	/// </summary>
	/// <param name="enable">Indicates if back button should be enabled</param>
	private void ToggleBackButton(bool enable) {
		this._backButton.SetActive(enable);
	}

	/// <summary>
	/// Toggles the staff collection button.
	/// </summary>
	/// <param name="enable">Indicates if staff collection button should be enabled</param>
	private void ToggleStaffCollectionButton(bool enable) {
		this._staffCollectionButton.SetActive(enable);
	}

	/// <summary>
	/// Does nothing without a hospital controller. Each reward entry overwrites the previous
	/// setting: for a staff card followed by a research resource, the calls are (true,false) then
	/// (false,true), so only research resources stay shown.
	/// </summary>
	private void toggleTopBarInformation(bool showTrainingCards, bool showResearchResources) {
		if(this._storeRecruitmentModel.hospitalController != null) {
			this._storeRecruitmentModel.hospitalController.PlayerHudLogic.toggleTrainingCardsInfo(showTrainingCards);
			this._storeRecruitmentModel.hospitalController.PlayerHudLogic.ToggleResourceItemsInfo(showResearchResources);
		}
	}

	/// <summary>
	/// Works in three stages. Before unboxing, it acts like the open-box button. While fewer flips
	/// than filled slots have been reported, it flips every card and stays. After that, it sends
	/// the tutorial event and leaves the scene.
	/// </summary>
	public override void OnBackTransition() {
		if(!this._isRecruitmentUnboxed) {
			OnUnboxRecruitmentItem();
		} else {
			if(this._cardsFlipped < this._numStaffUnboxed) {
				for(int i = 0; i < this._staffCardsInScreen.Count; i++) {
					this._staffCardsInScreen[i].SetCardFlip();
				}

				for(int i = 0; i < this._itemCardsInScreen.Count; i++) {
					this._itemCardsInScreen[i].SetCardFlip();
				}

				return;
			} else if(this._cardsFlipped >= this._numStaffUnboxed) {
				this.checkForTutorialStepEvent();

				if(this._storeRecruitmentModel.FromScoreScreen) {
					base.OnBackTransition();
					return;
				}
				
				Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
				Singleton<AnalyticsManager>.Instance.UiElement("RECR_001");

				if(this._hudButtonsToggled) {
					this._storeRecruitmentModel.hospitalController.PlayerHudLogic.ToggleButtons(true);
				}

                // The freshly built model is replaced by the store model carried on the
                // recruitment model. That shared object is edited in place so the store reopens on
                // the Recruitment tab, which means storeSceneModel must be non-null.
                StoreSceneModel newStoreRecruitSceneModel = new StoreSceneModel();
				newStoreRecruitSceneModel = this._storeRecruitmentModel.storeSceneModel;
				newStoreRecruitSceneModel.storeInitTab = StoreTabsType.Recruitment;
                StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StoreScene, newStoreRecruitSceneModel, true));
			}
		}
	}

	/// <summary>
	/// Fires only for reward RI0047. It reports the time elapsed since InitSequence recorded the
	/// start.
	/// </summary>
	private void checkForTutorialStepEvent() {
		if(Singleton<AnalyticsManager>.Instance.canCheckForTutorialStepSpil() && this._storeRecruitmentModel.rewardInstanceData.Rewardid == "RI0047") {
			TimeSpan timeToComplete = Singleton<TimeManager>.Instance.CurrentTime - this._tutorialStepStartTime;
			Singleton<AnalyticsManager>.Instance.GeneralTutorialStepSpil("013", "StaffClaim", "012", "FirstClaim", timeToComplete);
		}
	}

	/// <summary>
	/// Reads three parallel arrays per entry: id, type name and amount. If their lengths differ, it
	/// logs an error and queues nothing, so unboxing fills no slots and shows the back button at
	/// once. For example, two ids with two types but one amount aborts.
	/// </summary>
	public void InitializeProfileData() {
		string itemID = string.Empty;
		ItemTypeEnum itemType = ItemTypeEnum.Max;

		var itemIds = this._storeRecruitmentModel.rewardInstanceData.Itemidarray;
		var itemTypes = this._storeRecruitmentModel.rewardInstanceData.Itemtypeenumarray;
		var itemAmounts = this._storeRecruitmentModel.rewardInstanceData.Amountarray;

		if(itemIds.Length != itemTypes.Length || itemIds.Length != itemAmounts.Length) {
			GameLog.LogError("Invalid daya array lenght!!! Aborting gacha, rewardId: " + this._storeRecruitmentModel.rewardInstanceData.Rewardid);
			return;
		}

		for(int i = 0; i < itemIds.Length; i++) {
			// At most GACHA_ENTRIES_AMOUNT entries are handled. With 4 entries, the 4th is logged
			// and skipped.
			if(i >= GACHA_ENTRIES_AMOUNT) {
				GameLog.LogError("Gacha rewards with more than 3 prizes are not supported!");
				break;
			}

			itemID = this._storeRecruitmentModel.rewardInstanceData.Itemidarray[i];
			// If the type name fails to parse, itemType keeps its last value. On the first entry
			// that is ItemTypeEnum.Max, which matches no case; otherwise it is the previous
			// entry's type.
			try {
				itemType = (ItemTypeEnum)Enum.Parse(typeof(ItemTypeEnum), this._storeRecruitmentModel.rewardInstanceData.Itemtypeenumarray[i]);
			} catch(Exception e) {
				GameLog.LogError(e.ToString());
			}
			// amount, staffData and tcData are declared inside the loop body, so each queued
			// closure captures its own entry's values.
			int amount = this._storeRecruitmentModel.rewardInstanceData.Amountarray[i];
			StaffDataEntriesData staffData = null;
			TrainingCardEntriesData tcData = null;

			switch(itemType) {
			case ItemTypeEnum.StaffCard:
				this.toggleTopBarInformation(true, false);
				if(Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(itemID, out staffData)) {
					// The card shows the id of the player's profile entry for this staff type.
					int newStaffID = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(staffData.Stafftypeid).StaffID;

					// A duplicated reward adds a training card next to the staff card. It is
					// picked from the training cards that share the staff rank and are marked
					// duplicate-exclusive, at position itemGivenIdx in TrainingConfigData.Values
					// enumeration order. If no card matches, nothing is queued for this entry.
					if(!this._storeRecruitmentModel.isDuplicatedReward) {
						this._cardsUnboxingActions.Add(() => SetStaffCardConfig(newStaffID, staffData));
					} else {
						Func<TrainingCardEntriesData, bool> filterFunc = x => (x.STAFFRANK == staffData.STAFFRANK) && x.Duplicateexclusive;
						List<TrainingCardEntriesData> tcList = Singleton<DataManager>.Instance.TrainingConfigData.Values.Where(filterFunc).ToList();

						if(tcList.Count > 0) {
							// itemGivenIdx must be a valid index into the filtered list; its model
							// default is -1.
							tcData = tcList[this._storeRecruitmentModel.itemGivenIdx];
							this._cardsUnboxingActions.Add(() => {
								// The staff card must be built first: without incrementing the
								// slot, it exposes the duplicated group that SetTrainingItemConfig
								// then fills and clears.
								SetStaffCardConfig(newStaffID, staffData, false);
								SetTrainingItemConfig(tcData, true);
							}
										 );
						}
					}
				}
				break;
			case ItemTypeEnum.CurrencyType:
				try {
					// For currency, consumable and research entries, the item id is read as the
					// enum member name. An unknown name is logged and no card is queued.
					CurrencyTypes currencyType = (CurrencyTypes)Enum.Parse(typeof(CurrencyTypes), itemID);
					this._cardsUnboxingActions.Add(() => SetCurrencyCardConfig(amount, currencyType));
				} catch(Exception e) {
					GameLog.LogError(e.ToString());
				}
				break;
			case ItemTypeEnum.ConsumableItem:
				try {
					ConsumableType consumableType = (ConsumableType)Enum.Parse(typeof(ConsumableType), itemID);
					this._cardsUnboxingActions.Add(() => SetConsumableCardConfig(amount, consumableType));
				} catch(Exception e) {
					GameLog.LogError(e.ToString());
				}
				break;
			case ItemTypeEnum.TrainingItem:
				this.toggleTopBarInformation(true, false);
				// If the training id is missing from TrainingConfigData, no card is queued for
				// this entry.
				if(Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(itemID, out tcData)) {
					this._cardsUnboxingActions.Add(() => SetTrainingItemConfig(tcData));
				} else {
					GameLog.LogError("The target Training card for gacha box doesn't exixts in DataManager! id: " + itemID);
				}
				break;
			case ItemTypeEnum.ResearchResourceType:
				try {
					this.toggleTopBarInformation(false, true);
					ResearchResourceType researchType = (ResearchResourceType)Enum.Parse(typeof(ResearchResourceType), itemID);
					this._cardsUnboxingActions.Add(() => SetResearchResourceCardConfig(amount, researchType));
				} catch(Exception e) {
					GameLog.LogError(e.ToString());
				}
				break;
			}
		}
	}

	/// <summary>
	/// Both counters are reset before the queued actions run, because each card setup advances
	/// _numStaffUnboxed. For example, actions for a staff card and a currency card fill slots 0 and
	/// 1, and the loop below hides pivot 2.
	/// </summary>
	public void OnUnboxRecruitmentItem() {
		if(this._isRecruitmentUnboxed) {
			return;
		}

		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.RecruitmentFolderReveal);
		this._cardsFlipped = 0;
		this._numStaffUnboxed = 0;
		this._isRecruitmentUnboxed = true;
		this._openBoxButton.SetActive(false);

		foreach(var action in this._cardsUnboxingActions) {
			action.Invoke();
		}

		for(int i = this._numStaffUnboxed; i < GACHA_ENTRIES_AMOUNT; i++) {
			this._cardsPivotTransform[i].gameObject.SetActive(false);
		}

		this.UpdateBoxContainer(false);

		//Show back button if no cards were unboxed.
		if(this._numStaffUnboxed == 0) {
			// With no cards there will be no flip reports, so the mission check flag that
			// OnCardFlipReady would set is set here instead.
			if(this._storeRecruitmentModel.hospitalController != null) {
				this._storeRecruitmentModel.hospitalController.CheckMissionsFlag = true;
			}
			this.ToggleBackButton(true);
		}
	}

	/// <summary>
	/// Restores the HUD buttons if init hid them, shows the loading overlay, then loads the staff
	/// collection scene with the same hospital controller.
	/// </summary>
	public void OnStaffCollection() {
		if(this._hudButtonsToggled) {
			this._storeRecruitmentModel.hospitalController.PlayerHudLogic.ToggleButtons(true);
		}
		Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
		
		StaffCollectionSceneModel staffCollectionSceneModel = new StaffCollectionSceneModel();
		staffCollectionSceneModel.hospitalController = this._storeRecruitmentModel.hospitalController;
		Singleton<InitializationManager>.Instance.ShowServerLoadingOverlay();
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(SceneIndexEnum.StaffCollectionScene, staffCollectionSceneModel, true, true));
		Singleton<AnalyticsManager>.Instance.UiElement("RECR_002");
	}

	/// <summary>
	/// The card goes into the current slot. With incrementCardSlot false, the slot stays unadvanced
	/// and the card's duplicated group becomes the target for the next training card. For a
	/// duplicate at slot 0, the staff card goes into pivot 0, the count stays 0, and the training
	/// card's setup raises it to 1.
	/// </summary>
	private void SetStaffCardConfig(int staffId, StaffDataEntriesData staffData, bool incrementCardSlot = true) {
		GameObject staffCardInstance = Instantiate<GameObject>(this.GetStaffCardToInstantiate(staffData), Vector3.zero, Quaternion.identity);
		staffCardInstance.transform.SetParent(this._cardsPivotTransform[this._numStaffUnboxed]);
		// SetParent keeps the world transform by default, so the local transform is reset to place
		// the card at the pivot origin with unit scale.
		staffCardInstance.transform.localRotation = Quaternion.identity;
		staffCardInstance.transform.localScale = Vector3.one;
		staffCardInstance.transform.localPosition = Vector3.zero;
		StaffInfoCard staffInfoLogic = staffCardInstance.GetComponent<StaffInfoCard>();
		staffInfoLogic.SetStaffInfo(staffId, staffData, true);
		this._staffCardsInScreen.Add(staffInfoLogic);
		
		if(incrementCardSlot) {
			this._numStaffUnboxed++;
		} else {
			this._staffDuplicatedTrainingCardContainer = staffInfoLogic.ActivataDuplicatedGroup();
		}
	}

	/// <summary>
	/// The rank value is used directly as an array index, so the prefab array must cover every rank
	/// value.
	/// </summary>
	private GameObject GetStaffCardToInstantiate(StaffDataEntriesData staffData) {
		int rarityIdx = (int)staffData.STAFFRANK;
		return this._staffCardsPrefab[rarityIdx].CardPrefabToUse;
	}

	private void SetCurrencyCardConfig(int amount, CurrencyTypes type) {
		GameObject cardInstance = Instantiate<GameObject>(this._currencyCardPrefab, Vector3.zero, Quaternion.identity);
		cardInstance.transform.SetParent(this._cardsPivotTransform[this._numStaffUnboxed]);
		cardInstance.transform.localRotation = Quaternion.identity;
		cardInstance.transform.localScale = Vector3.one;
		cardInstance.transform.localPosition = Vector3.zero;
		GachaCurrencyCardLogic currencyCardLogic = cardInstance.GetComponent<GachaCurrencyCardLogic>();
		currencyCardLogic.ConfigureCard(amount, type);
		this._itemCardsInScreen.Add(currencyCardLogic);
		this._numStaffUnboxed++;
	}

	private void SetConsumableCardConfig(int amount, ConsumableType type) {
		GameObject cardInstance = Instantiate<GameObject>(this._consumableCardPrefab, Vector3.zero, Quaternion.identity);
		cardInstance.transform.SetParent(this._cardsPivotTransform[this._numStaffUnboxed]);
		cardInstance.transform.localRotation = Quaternion.identity;
		cardInstance.transform.localScale = Vector3.one;
		cardInstance.transform.localPosition = Vector3.zero;
		GachaConsumableCardLogic consumableCardLogic = cardInstance.GetComponent<GachaConsumableCardLogic>();
		consumableCardLogic.ConfigureCard(amount, type);
		this._itemCardsInScreen.Add(consumableCardLogic);
		this._numStaffUnboxed++;
	}

	private void SetTrainingItemConfig(TrainingCardEntriesData data, bool isDuplicated = false) {
		// The duplicated prefab is used only when this card is paired with a duplicated staff
		// card. The container is cleared afterwards, so later training cards go to normal pivots.
		GameObject cardInstance = Instantiate<GameObject>(!isDuplicated ? this._trainingCardPrefab : this._duplicatedTrainingCardPrefab, Vector3.zero, Quaternion.identity);
		cardInstance.transform.SetParent(this._staffDuplicatedTrainingCardContainer == null ? this._cardsPivotTransform[this._numStaffUnboxed] : this._staffDuplicatedTrainingCardContainer);
		cardInstance.transform.localRotation = Quaternion.identity;
		cardInstance.transform.localScale = Vector3.one;
		cardInstance.transform.localPosition = Vector3.zero;
		GachaSkillCardLogic trainingCardLogic = cardInstance.GetComponent<GachaSkillCardLogic>();
		trainingCardLogic.ConfigureCard(data);
		this._itemCardsInScreen.Add(trainingCardLogic);
		this._staffDuplicatedTrainingCardContainer = null;
		this._numStaffUnboxed++;
	}

	private void SetResearchResourceCardConfig(int amount, ResearchResourceType type) {
		GameObject cardInstance = Instantiate<GameObject>(this._researchResourceCardPrefab, Vector3.zero, Quaternion.identity);
		cardInstance.transform.SetParent(this._cardsPivotTransform[this._numStaffUnboxed]);
		cardInstance.transform.localRotation = Quaternion.identity;
		cardInstance.transform.localScale = Vector3.one;
		cardInstance.transform.localPosition = Vector3.zero;
		GachaResearchResourceCardLogic resourceCardLogic = cardInstance.GetComponent<GachaResearchResourceCardLogic>();
		resourceCardLogic.ConfigureCard(amount, type);
		this._itemCardsInScreen.Add(resourceCardLogic);
		this._numStaffUnboxed++;
	}

	/// <summary>
	/// True sets the closed folder for the box rank and enables its animator. False sets the
	/// animator's OpenBox bool to start the opening.
	/// </summary>
	private void UpdateBoxContainer(bool isPreUnboxing) {
		if(isPreUnboxing) {
            int index = (int)this._storeRecruitmentModel.gachaBoxRank;
            if (this._folderBackTextureByGachaRank.Length > index)
            {
                this._folderBackImage.sprite = this._folderBackTextureByGachaRank[index];
            }
            if (this._folderFrontTextureByGachaRank.Length > index)
            {
                this._folderFrontImage.sprite = this._folderFrontTextureByGachaRank[index];
            }
            
            this._boxContainer.SetActive(true);
			this._boxAnimator.enabled = true;
			this._isRecruitmentUnboxed = false;
		}
		else {
			this._boxAnimator.SetBool("OpenBox", true);
		}
	}

	/// <summary>
	/// Enables the animation on every staff and item card at once. Flip reports follow from those
	/// animations.
	/// </summary>
	public void OnFolderAnimationReady() {
		for(int i = 0; i < this._staffCardsInScreen.Count; i++) {
			this._staffCardsInScreen[i].ToggleAnimation(true);
		}

		for(int i = 0; i < this._itemCardsInScreen.Count; i++) {
			this._itemCardsInScreen[i].ToggleAnimation(true);
		}
	}

	/// <summary>
	/// Each report counts one flip. If the flipped object holds a training card, even an inactive
	/// one, the HUD training points info is refreshed for that card's type.
	/// </summary>
	public void OnCardFlipReady(GameObject cardFlipped) {
		this._cardsFlipped ++;

		if(this._storeRecruitmentModel.hospitalController != null) {
			GachaSkillCardLogic tcLogic = cardFlipped.GetComponentInChildren<GachaSkillCardLogic>(true); 

			if(tcLogic != null) {
				this._storeRecruitmentModel.hospitalController.PlayerHudLogic.updateTrainingPointsInfo(tcLogic.getTrainingItemType(), 0);
			}
		}

		// The test is equality, so the end-of-reveal steps run once when the count reaches the
		// filled-slot total.
		if(this._cardsFlipped == this._numStaffUnboxed) {
			if(this._storeRecruitmentModel.hospitalController != null) {
				this._storeRecruitmentModel.hospitalController.CheckMissionsFlag = true;
			}
			
			this.ToggleBackButton(true);

			// Staff collection is offered only if at least one staff card was shown and the scene
			// was not opened from the score screen.
			if(this._staffCardsInScreen.Count > 0 && !this._storeRecruitmentModel.FromScoreScreen) {
				this.ToggleStaffCollectionButton(true);
			}
		}
	}

	/// <summary>
	/// Shows the HUD buttons again if init hid them and a hospital controller exists, then runs the
	/// model's close callback if one was given.
	/// </summary>
	void OnDestroy() {
		if(this._hudButtonsToggled && this._storeRecruitmentModel.hospitalController != null) {
			this._storeRecruitmentModel.hospitalController.PlayerHudLogic.ToggleButtons(true);
		}

		if(this._storeRecruitmentModel.onCloseAction != null) {
			this._storeRecruitmentModel.onCloseAction.Invoke();
		}
	}
}
