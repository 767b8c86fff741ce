/*
 * Drives one card in the store's scroll view. Init reads the offer's config for its tab
 * (departments, consumables, recruitment boxes, store-currency or real-money currency packs),
 * prices it through SlotManager or IAPManager, and fills the card's texts, images, colours, sale
 * badge and highlight. The results stay in fields such as _cost, _saleCost, _costType and
 * _offerState, which the click handlers read later. OnOfferClick rechecks the player's balance and
 * opens the confirmation panel, OnAcceptOfferClick and OnDeclineOfferClick hand the choice back to
 * StoreScrollViewLogic and close it, and IAP packs go through IAPManager with onIapOfferSuccess as
 * the purchase callback. Init must run before any handler, since all of them rely on its fields
 * and on _storeViewLogic.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lock and price state of a card. Init picks the starting state, OnOfferClick can move it between
/// Buyable and NotCashEnough, and ConfigureConfirmationGroup lays out the confirmation panel only
/// for those two states.
/// </summary>
public enum StoreOfferState
{
	Buyable,
	NotCashEnough,
	NotReputationEnough,
	StockCapReached,
	NotAvailable,
	NotBuyable,
	Max
}

public class StoreOfferLogic : MonoBehaviour
{
	[SerializeField] Text _offerNameText = null;
	[SerializeField] Text _offerDescriptionText = null;
	[SerializeField] Image _offerImage = null;

	[SerializeField] Text _offerPriceText = null;

	[SerializeField] Text _offerAcceptPriceText = null;
	[SerializeField] Text _offerOwnedText = null;

	[SerializeField] Image _offerBorderImg = null;
	[SerializeField] Image _offerBackgroundImg = null;
	[SerializeField] Button _offerSelectionButton = null;

	/// <summary>
	/// Confirmation panel that OnOfferClick shows in place of _offerUnlockedObj; its two background
	/// children mark whether the offer can be bought.
	/// </summary>
	[SerializeField] GameObject _offerConfirmationObj = null;
	[SerializeField] GameObject _offerConfirmationCanBuyBg = null;
	[SerializeField] GameObject _offerConfirmationCannotBuyBg = null;

	/// <summary>
	/// Locked face shown in place of _offerUnlockedObj for departments that have reached their cap
	/// or fail their prerequisites.
	/// </summary>
	[SerializeField] GameObject _offerLockedObj = null;
	[SerializeField] GameObject _offerUnlockedObj = null;
	[SerializeField] GameObject _offerLockedMaxInstanceContainer = null;
	[SerializeField] Text _offerLockedMaxInstanceText = null;
	[SerializeField] GameObject _offerPrerequisiteLockedContainer = null;

	[SerializeField] Text _offerActionTitleText = null;

	[SerializeField] GameObject _offerIsSaleObj = null;
	[SerializeField] Text _offerIsSalePercentageText = null;
	[SerializeField] GameObject _offerIsSaleOldOfferLine = null;
	[SerializeField] GameObject _offerIsSalePriceObj = null;
	[SerializeField] Text _offerIsSalePriceText = null;

	[SerializeField] GameObject _offerHighlightObj = null;

	[SerializeField] Image[] _currencyImages = { };

	[SerializeField] Text _notEnoughCurrencyText = null;

	[SerializeField] Animator _infoButtonAnimator = null;
	/// <summary>
	/// True while the info panel is open. OnInfoButtonPressed flips it and HideInfoButton clears
	/// it, so the trigger sent to the animator follows the current side.
	/// </summary>
	bool _isInfoDisplayed = false;

	[SerializeField] [Tooltip ("For deparments")] Image _descriptionImage = null;

	[SerializeField] [Tooltip ("For consumables")] Text _descriptionDurationText = null;
	[SerializeField] [Tooltip ("For consumables")] Text _descriptionEffectAmountText = null;

	[SerializeField] [Tooltip ("For consumables")] GameObject _descriptionDurationContainer = null;
	[SerializeField] [Tooltip ("For consumables")] GameObject _descriptionEffectAmountContainer = null;

	[SerializeField] Image _descriptionDurationContainerImg = null;

	[SerializeField] [Tooltip ("For deparments prerequisites")] DepartmentPrerequisiteValidationLogic _prerequisiditesValidator = null;

	[SerializeField] [Tooltip("For consumables and currency offers")] Text _quantityValue = null;
	[SerializeField] Image _quantityBackgroundImg = null;

	StoreScrollViewLogic _storeViewLogic;
	StoreTabsType _storeTabsType;

	/// <summary>
	/// Key into the data maps for the active tab; onIapOfferSuccess and iapOfferHasReward use it
	/// again to look the IAP pack up after Init.
	/// </summary>
	string _storeOfferId = null;
	StoreOfferState _offerState = StoreOfferState.Buyable;
	/// <summary>
	/// Currency the price is charged in; it picks the currency sprite, the not-enough message and
	/// the tab to jump to when the player is short.
	/// </summary>
	CurrencyTypes _costType;

	string _titleKey;
	string _descKey;

	/// <summary>
	/// Units granted by the offer; departments and recruitment boxes set it to one, and the
	/// description's {0} shows it unless a consumable has a duration.
	/// </summary>
	int _amount = 0;

	/// <summary>
	/// Consumable duration in minutes, since Init builds TimeSpan(0, _duration, 0) from it.
	/// </summary>
	int _duration = 0;

	float _effectAmount = 0;

	/// <summary>
	/// Stays empty for offers that are not IAP packs; IsIapProduct tests it to choose between the
	/// store-currency flow and a real-money purchase.
	/// </summary>
	string _iapID = string.Empty;

	int _cost;

	int _reputationCap;

	/// <summary>
	/// Set during Init when the offer ties to the current tutorial mission; read at the end of Init
	/// to switch the highlight object.
	/// </summary>
	bool _isHighlighted = false;

	bool _isSale = false;

	/// <summary>
	/// Price charged and shown on the confirmation panel when _isSale is set. Departments derive it
	/// as a percentage of _cost, consumables copy _cost, and recruitment boxes read it from config.
	/// </summary>
	int _saleCost = 0;

	/// <summary>
	/// Departments of this type the player already has; the next one to buy is instance
	/// _ownedAmount + 1, which picks its price slot, sale percentage, reputation limit, counter
	/// text and prerequisites.
	/// </summary>
	int _ownedAmount;

	/// <summary>
	/// Most departments of this type allowed, taken as the number of configured reputation limits.
	/// </summary>
	int _maxCapAmount;

	/// <summary>
	/// Tint applied to the offer image while a department is locked by prerequisites; Init copies
	/// it from the image's authored colour before the icon is loaded.
	/// </summary>
	Color _offerLockedColor = Color.white;

	const string c_notEnoughSC = "Store/Message_NotEnoughSCTitle";
	const string c_notEnoughHC = "Store/Message_NotEnoughHCTitle";

	DepartmentDataEntriesData _currentDepartmentData;

	const string c_freeAmount = "General/Message_Free";

	const string c_starterPackPopUpTitle = "Store/StarterPack_PopUp_Title";

	public StoreOfferState OfferState
	{
		get { return _offerState; }
	}

	public int Cost
	{
		get { return _cost; }
	}

	public int ReputationCap
	{
		get { return _reputationCap; }
	}

	/// <summary>
	/// Placeholder entry in the mission-id highlight lists; such entries are skipped instead of
	/// being checked as mission ids.
	/// </summary>
	const string c_emptyHighlightConfig = "NONE";

	/// <summary>
	/// Runs as a coroutine but only reaches yield break at its end, so the whole card is set up
	/// within the first step. Each call adds another AssetLoaderAsyncOperation component to load
	/// the icon. After the per-tab switch fills the fields, the shared tail writes the name,
	/// description, price and sale badge, then ConfigureConfirmationGroup prepares the still hidden
	/// confirmation panel.
	/// </summary>
	public IEnumerator Init (StoreTabsType tabsType, string offerId, StoreScrollViewLogic viewLogic)
	{
		_storeViewLogic = viewLogic;
		_storeTabsType = tabsType;
		_storeOfferId = offerId;

		bool offerExists = true;

		// Reset on every Init so a reused card starts unlocked; only the department branch can
		// lock it.
		_offerState = StoreOfferState.Buyable;

		AssetLoaderAsyncOperation _assetLoader = gameObject.AddComponent<AssetLoaderAsyncOperation>();

		// Both consumable info containers start hidden; the consumable branch shows at most one of
		// them.
		if (_descriptionDurationContainer != null)
		{
			_descriptionDurationContainer.SetActive (false);
		}

		if (_descriptionEffectAmountContainer != null)
		{
			_descriptionEffectAmountContainer.SetActive (false);
		}

		switch (tabsType)
		{
			case StoreTabsType.Departments:
				StoreOfferDepartmentsEntriesData departmentOfferData;

				if (DataManager.Instance.StoreOfferDepartmentsEntriesDataMap.TryGetValue (offerId, out departmentOfferData))
				{
					_titleKey = departmentOfferData.Titlekey;
					_descKey = departmentOfferData.Desckey;

					_amount = 1; // Will always be 1 for rooms
					_isSale = departmentOfferData.Issale;

					_offerLockedColor = _offerImage.color;

					_assetLoader.LoadAssetIntoImage (_offerImage, departmentOfferData.Iconname, departmentOfferData.Iconbundle);

					DepartmentDataEntriesData currentDepartmentData;

					if (DataManager.Instance.RoomsTypeDataMap.TryGetValue (departmentOfferData.DEPARTMENTTYPE, out currentDepartmentData))
					{
						_currentDepartmentData = currentDepartmentData;

						_ownedAmount = ProfileManager.Instance.LocalProfileData.GetOwnedRoomAmount(currentDepartmentData.DEPARTMENTTYPE);
						_maxCapAmount = currentDepartmentData.Reputationlimits.Length;

						// Example: with three reputation limits and three rooms owned, the cap is
						// reached, so the card shows the locked face with the max-rooms message,
						// its button is disabled, and no price is fetched.
						if (offerExists && _ownedAmount >= _maxCapAmount)
						{
							_offerState = StoreOfferState.StockCapReached;

							_offerLockedObj.SetActive (true);
							_offerUnlockedObj.SetActive (false);
							_offerPrerequisiteLockedContainer.SetActive (false);

							_offerSelectionButton.enabled = false;

							if (_offerLockedMaxInstanceContainer != null && _offerLockedMaxInstanceText != null)
							{
								_offerLockedMaxInstanceContainer.gameObject.SetActive(true);

								_offerLockedMaxInstanceText.text = I2.Loc.ScriptLocalization.Get("Store/Departments_MaxRooms_Cap");
							}
						}
						else
						{
							if (!offerExists)
							{
								_ownedAmount = Mathf.Min (_ownedAmount, _maxCapAmount -1);
							}

							// The price depends on how many of this department are owned, so each
							// further room has its own store slot. With _cost 1000 and a sale
							// percentage of 75 for that step, _saleCost is (int)(0.75 * 1000) =
							// 750; fractions are truncated.
							Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.departmentStoreId(currentDepartmentData.DEPARTMENTTYPE, _ownedAmount), out _cost, out _costType);
							_saleCost = (int)(currentDepartmentData.Salepercentages[_ownedAmount] / 100f * _cost);
							_reputationCap = currentDepartmentData.Reputationlimits[_ownedAmount];

							// The counter shows the instance about to be bought: owning 0 of 3
							// reads "1/3".
							int ownedOffer = _ownedAmount + 1;
							_offerOwnedText.text = ownedOffer.ToString() + "/" + _maxCapAmount.ToString();

							foreach (Image img in _currencyImages)
							{
								img.sprite = _costType == CurrencyTypes.HardCurrency ? _storeViewLogic.hardCurrencySprite : _storeViewLogic.softCurrencySprite;
							}

							// The validator checks prerequisites for that same instance number.
							// Failing them tints the image, disables the button, shows the
							// prerequisites container and sets NotReputationEnough;
							// OnPrerequisitesButtonPressed opens the details.
							_prerequisiditesValidator.InitPrerequisitesData (currentDepartmentData, ownedOffer);

							if (offerExists && !_prerequisiditesValidator.AreAllPrerequisitesDone ())
							{
								_offerImage.color = _offerLockedColor;

								_offerSelectionButton.enabled = false;

								_offerLockedObj.SetActive (true);
								_offerUnlockedObj.SetActive (false);
								_offerPrerequisiteLockedContainer.SetActive (true);

								_offerState = StoreOfferState.NotReputationEnough;
							}
							else
							{
								// Unlocked cards clear the locked tint back to white and re-enable
								// selection.
								_offerImage.color = Color.white;
								_offerSelectionButton.enabled = true;

								_offerLockedObj.SetActive (false);
								_offerUnlockedObj.SetActive (true);
								_offerPrerequisiteLockedContainer.SetActive (false);
							}
						}

						_descriptionImage.gameObject.SetActive (true);
						// Description icons for departments are indexed by the department logic
						// type minus one.
						_descriptionImage.sprite = viewLogic.ContentLogic.DepartmentDescriptionIcons [(int)currentDepartmentData.DEPARTMENTLOGICTYPE - 1];
					}

					setStoreOfferColors (departmentOfferData.Offercardcolorbackground, departmentOfferData.Offercardcolorborder, departmentOfferData.Offercardcolorquantitybg);

					// Highlighting applies only while none of this department is owned. It turns
					// on when the current main narrative thread number is in the config list, or
					// when any listed mission id is active in either the main or the passive
					// mission manager.
					if (_ownedAmount <= 0)
					{
						List<int> missionsNumbersToHighlight = new List<int> (departmentOfferData.Ftuemissionstohighlight);

						if (missionsNumbersToHighlight.Contains (ProfileManager.Instance.LocalProfileData.MainNarrativeThread))
						{
							_isHighlighted = true;
						}

						for (int i = 0; i < departmentOfferData.Ftuemissionsidtohighlight.Length; i++)
						{
							string currentMission = departmentOfferData.Ftuemissionsidtohighlight [i];

							if (currentMission != c_emptyHighlightConfig)
							{
								if (Singleton<MissionManager>.Instance.isMissionActive (currentMission) || Singleton<PassiveMissionManager>.Instance.isMissionActive (currentMission))
								{
									_isHighlighted = true;
								}
							}
						}
					}
					else
					{
						_isHighlighted = false;
					}
				}

				break;

			case StoreTabsType.Consumables:
				StoreOfferConsumableEntriesData consumableOfferData;

				if (DataManager.Instance.StoreOfferConsumableEntriesDataMap.TryGetValue (offerId, out consumableOfferData))
				{
					Singleton<SlotManager>.Instance.getBundlePrice(consumableOfferData.Slotid, out _cost, out _costType);
					_titleKey = consumableOfferData.Titlekey;
					_descKey = consumableOfferData.Desckey;

					_amount = consumableOfferData.Amount;
					_duration = consumableOfferData.Duration;
					_effectAmount = consumableOfferData.Effectamount;
					_isSale = consumableOfferData.Issale;

					// Consumables have no separate sale price, so a sale badge on one shows the
					// full cost and a cut of 0%.
					_saleCost = _cost;

					_assetLoader.LoadAssetIntoImage (_offerImage, consumableOfferData.Iconname, consumableOfferData.Iconbundle);

					_offerOwnedText.text = string.Empty;

					foreach (Image img in _currencyImages)
					{
						img.sprite = _costType == CurrencyTypes.HardCurrency ? _storeViewLogic.hardCurrencySprite : _storeViewLogic.softCurrencySprite;
					}

					// Quantity badge text: a smaller "x" followed by the amount formatted for the
					// player's culture.
					_quantityValue.text = "<size=20>x</size>" + Constants.GetCultureLocalizedAmount (_amount);

					// A duration takes precedence over an effect amount, so only one info
					// container is shown. Insurance and campaign consumables treat the value as
					// minutes and format it as a time span; other types show the raw number.
					if (_duration > 0)
					{
						if (consumableOfferData.CONSUMABLETYPE == ConsumableType.Insurance || consumableOfferData.CONSUMABLETYPE == ConsumableType.Campaign)
						{
							TimeSpan durationTimeSpan = new TimeSpan (0, _duration, 0);

							Constants.formatTimeAndSetText (_descriptionDurationText, durationTimeSpan);
						}
						else
						{
							_descriptionDurationText.text = _duration.ToString ();
						}

						_descriptionDurationContainer.SetActive (true);
					}
					else if (_effectAmount > 0)
					{
						_descriptionEffectAmountText.text = _effectAmount.ToString ();
						_descriptionEffectAmountContainer.SetActive (true);
					}
					else
					{
						_descriptionDurationContainer.SetActive (false);
						_descriptionEffectAmountContainer.SetActive (false);
					}

					if (_descriptionImage != null && _descriptionImage.gameObject != null)
					{
						// Consumable description icons are indexed directly by the consumable
						// type; a missing sprite hides the image.
						Sprite sprite = viewLogic.ContentLogic.ConsumableDescriptionIcons [(int)consumableOfferData.CONSUMABLETYPE];

						if (sprite != null)
						{
							_descriptionImage.sprite = sprite;
							_descriptionImage.gameObject.SetActive (true);
						}
						else
						{
							_descriptionImage.gameObject.SetActive (false);
						}
					}

					setStoreOfferColors (consumableOfferData.Offercardcolorbackground, consumableOfferData.Offercardcolorborder, consumableOfferData.Offercardcolorquantitybg);

					List<int> missionsNumbersToHighlight = new List<int> (consumableOfferData.Ftuemissionstohighlight);

					if (missionsNumbersToHighlight.Contains (ProfileManager.Instance.LocalProfileData.MainNarrativeThread))
					{
						_isHighlighted = true;
					}

					for (int i = 0; i < consumableOfferData.Ftuemissionsidtohighlight.Length; i++)
					{
						string currentMission = consumableOfferData.Ftuemissionsidtohighlight [i];

						if (currentMission != c_emptyHighlightConfig)
						{
							if (Singleton<MissionManager>.Instance.isMissionActive (currentMission) || Singleton<PassiveMissionManager>.Instance.isMissionActive (currentMission))
							{
								_isHighlighted = true;
							}
						}
					}

					// Tutorial giveaway: if either free-consumable config entry names the current
					// main narrative thread, its string is parsed as a ConsumableType. A match
					// with this offer sets cost and sale price to zero and drops the sale, so the
					// price reads as free. The first entry is checked before the second; an
					// unparsable type is logged and the offer keeps its price.
					if (viewLogic.FtueFirstFreeConsumable != null && viewLogic.FtueSecondFreeConsumable != null)
					{
						int currentMainNarrativeThread = ProfileManager.Instance.LocalProfileData.MainNarrativeThread;

						ConsumableType consumableType;
						string consumableTypeStr = string.Empty;

						if (viewLogic.FtueFirstFreeConsumable.Intvalue == currentMainNarrativeThread)
						{
							consumableTypeStr = viewLogic.FtueFirstFreeConsumable.Stringvalue;
						}
						else if (viewLogic.FtueSecondFreeConsumable.Intvalue == currentMainNarrativeThread)
						{
							consumableTypeStr = viewLogic.FtueSecondFreeConsumable.Stringvalue;
						}

						if (!string.IsNullOrEmpty (consumableTypeStr))
						{
							try
							{
								consumableType = (ConsumableType)Enum.Parse (typeof (ConsumableType), consumableTypeStr);

								if (consumableType == consumableOfferData.CONSUMABLETYPE)
								{
									_cost = 0;
									_isSale = false;
									_saleCost = 0;
								}
							}
							catch (Exception e)
							{
								GameLog.LogError ("Invalid ConsumableType in General Data!!!" + e);
							}
						}
					}
				}
				else
				{
					// Ids not found among consumables are tried as store-currency packs, which
					// this tab can also list.
					offerExists = initCurrencyOffer (offerId, _assetLoader);
				}

				break;

			case StoreTabsType.Recruitment:
				GachaBoxesData gachaBoxData;

				if (DataManager.Instance.GachaBoxesData.TryGetValue (offerId, out gachaBoxData))
				{
					_titleKey = gachaBoxData.Offertitle;
					_descKey = gachaBoxData.Offerdescription;

					_amount = 1;
					_isSale = gachaBoxData.Issale;
					_saleCost = gachaBoxData.Salecost;

					_assetLoader.LoadAssetIntoImage (_offerImage, gachaBoxData.Offericonname, gachaBoxData.Offericonab);

					Singleton<SlotManager>.Instance.getBundlePrice(gachaBoxData.Slotid, out _cost, out _costType);

					foreach (Image img in _currencyImages)
					{
						img.sprite = _costType == CurrencyTypes.HardCurrency ? _storeViewLogic.hardCurrencySprite : _storeViewLogic.softCurrencySprite;
					}

					List<int> missionsNumbersToHighlight = new List<int> (gachaBoxData.Ftuemissionstohighlight);

					if (missionsNumbersToHighlight.Contains (ProfileManager.Instance.LocalProfileData.MainNarrativeThread))
					{
						_isHighlighted = true;
					}

					for (int i = 0; i < gachaBoxData.Ftuemissionsidtohighlight.Length; i++)
					{
						string currentMission = gachaBoxData.Ftuemissionsidtohighlight [i];

						if (currentMission != c_emptyHighlightConfig)
						{
							if (Singleton<MissionManager>.Instance.isMissionActive (currentMission) || Singleton<PassiveMissionManager>.Instance.isMissionActive (currentMission))
							{
								_isHighlighted = true;
							}
						}
					}
				}

				break;

			case StoreTabsType.Currencies:
				// initCurrencyOffer returns false when it found and set up a store-currency pack,
				// so offerExists is true here only when the id is not such a pack; only then is it
				// looked up as a real-money IAP pack.
				offerExists = initCurrencyOffer (offerId, _assetLoader);

				StoreOfferCurrencyIAPEntriesData currencyOfferIapData;

				if (offerExists && DataManager.Instance.StoreOfferCurrencyIAPEntriesDataMap.TryGetValue (offerId, out currencyOfferIapData))
				{
					var IAPProduct = Singleton<IAPManager>.Instance.GetProductInformationByID (currencyOfferIapData.Iapid);

					_titleKey = currencyOfferIapData.Titlekey;
					_descKey = currencyOfferIapData.Desckey;

					_amount = currencyOfferIapData.Amountreturn;
					// IAP packs show the store's localized price string; setting _iapID below
					// keeps the shared tail from overwriting it with a number.
					_offerPriceText.text = IAPProduct.metadata.localizedPriceString;

					_isSale = currencyOfferIapData.Issale;

					_assetLoader.LoadAssetIntoImage (_offerImage, currencyOfferIapData.Offerimagename, currencyOfferIapData.Offerimagebundle);

					_offerOwnedText.text = string.Empty;

					// Packs with extra rewards hide the quantity badge's parent; plain packs show
					// the amount in it.
					if (iapOfferHasReward(currencyOfferIapData))
                    {
					    ((_quantityValue.transform.parent).gameObject).SetActive(false);
                    }
                    else
                    {
                        _quantityValue.text = "<size=20>x</size>" + Constants.GetCultureLocalizedAmount(_amount);
					    ((_quantityValue.transform.parent).gameObject).SetActive(true);
                    }

					_iapID = currencyOfferIapData.Iapid;

					setStoreOfferColors (currencyOfferIapData.Offercardcolorbackground, currencyOfferIapData.Offercardcolorborder, currencyOfferIapData.Offercardcolorquantitybg);

					List<int> missionsNumbersToHighlight = new List<int> (currencyOfferIapData.Ftuemissionstohighlight);

					if (missionsNumbersToHighlight.Contains (ProfileManager.Instance.LocalProfileData.MainNarrativeThread))
					{
						_isHighlighted = true;
					}

					for (int i = 0; i < currencyOfferIapData.Ftuemissionsidtohighlight.Length; i++)
					{
						string currentMission = currencyOfferIapData.Ftuemissionsidtohighlight [i];

						if (currentMission != c_emptyHighlightConfig)
						{
							if (Singleton<MissionManager>.Instance.isMissionActive (currentMission) || Singleton<PassiveMissionManager>.Instance.isMissionActive (currentMission))
							{
								_isHighlighted = true;
							}
						}
					}

					// Currency icons are hidden because IAP packs are paid with real money, not
					// in-game currency.
					for (int i = 0; i < _currencyImages.Length; i++)
					{
						_currencyImages [i].gameObject.SetActive (false);
					}
				}

				break;
		}

		_offerNameText.text = I2.Loc.ScriptLocalization.Get (_titleKey);

		// The description's {0} gets the consumable's duration, formatted from minutes, when it
		// has one, and the amount otherwise.
		string desc = I2.Loc.ScriptLocalization.Get (_descKey);
		int amount = _amount;
		if (tabsType == StoreTabsType.Consumables && _duration > 0)
		{
			amount = _duration;
			TimeSpan durationTimeSpan = new TimeSpan (0, amount, 0);
			_offerDescriptionText.text = desc.Replace ("{0}", Constants.formatTime (durationTimeSpan, true));
		}
		else
		{
			_offerDescriptionText.text = desc.Replace ("{0}", Constants.GetCultureLocalizedAmount(amount));
		}

		// Store-currency prices show the localized free text at zero and the culture-formatted
		// cost otherwise; IAP prices were already set above.
		if (!IsIapProduct ())
		{
			if (_cost == 0)
			{
				_offerPriceText.text = I2.Loc.ScriptLocalization.Get (c_freeAmount);
			}
			else
			{
				_offerPriceText.text = Constants.GetCultureLocalizedAmount(_cost);
			}
		}
			
		// The _cost > 0 check keeps the percentage from dividing by zero. Example: _cost 500 and
		// _saleCost 400 give 100 * 100 / 500 = 20, shown as "-20%"; the float is printed as is, so
		// uneven cuts show decimals.
		if (_isSale && _offerIsSaleObj != null && _cost > 0)
		{
			_offerIsSaleObj.SetActive (true);
			_offerIsSalePriceObj.SetActive (true);
			_offerIsSalePriceText.gameObject.SetActive (true);

			_offerIsSalePriceText.text = Constants.GetCultureLocalizedAmount(_saleCost);

			_offerIsSaleOldOfferLine.SetActive (true);

			float percentage = 100f * (_cost - _saleCost) / _cost;

			_offerIsSalePercentageText.text = "-" + percentage.ToString() + "%";
		}

		if (_offerHighlightObj != null)
		{
			_offerHighlightObj.SetActive (_isHighlighted);
		}

		ConfigureConfirmationGroup ();

		yield break;
	}

	/// <summary>
	/// Parses HTML colour strings from config into the card's background and border, and, when a
	/// third colour is given, into both the quantity badge and the duration container. Images not
	/// assigned in the Inspector are skipped.
	/// </summary>
	void setStoreOfferColors (string backgroundColor, string borderColor, string quantityBgColor = null)
	{
		Color color;

		if (_offerBackgroundImg != null)
		{
			ColorUtility.TryParseHtmlString (backgroundColor, out color);

			_offerBackgroundImg.color = color;
		}

		if (_offerBorderImg != null)
		{
			ColorUtility.TryParseHtmlString (borderColor, out color);

			_offerBorderImg.color = color;
		}

		if (quantityBgColor != null)
		{
			if (_quantityBackgroundImg != null)
			{
				ColorUtility.TryParseHtmlString (quantityBgColor, out color);

				_quantityBackgroundImg.color = color;
			}

			if (_descriptionDurationContainerImg != null)
			{
				ColorUtility.TryParseHtmlString (quantityBgColor, out color);

				_descriptionDurationContainerImg.color = color;
			}
		}
	}

	/// <summary>
	/// Inits the data for a currency offer.
	/// </summary>
	/// <returns><c>true</c>, if no currency offer with this identifier exists, <c>false</c> otherwise.</returns>
	/// <param name="offerId">Offer identifier.</param>
	/// <param name="loader">Loader.</param>
	bool initCurrencyOffer (string offerId, AssetLoaderAsyncOperation loader)
	{
		StoreOfferCurrencyEntriesData currencyOfferData;

		// On a hit, price and currency come from the pack's slot, and the card gets its quantity
		// badge, currency sprites, colours and highlight the same way the other tabs do.
		if (DataManager.Instance.StoreOfferCurrencyEntriesDataMap.TryGetValue (offerId, out currencyOfferData))
		{
			Singleton<SlotManager>.Instance.getBundlePrice(currencyOfferData.Slotid, out _cost, out _costType);
			_titleKey = currencyOfferData.Titlekey;
			_descKey = currencyOfferData.Desckey;

			_amount = currencyOfferData.Amountreturn;
			_isSale = currencyOfferData.Issale;

			loader.LoadAssetIntoImage (_offerImage, currencyOfferData.Offerimagename, currencyOfferData.Offerimagebundle);

			_offerOwnedText.text = string.Empty;

			_quantityValue.text = "<size=20>x</size>" + Constants.GetCultureLocalizedAmount(_amount);

			foreach (Image img in _currencyImages)
			{
				img.sprite = _costType == CurrencyTypes.HardCurrency ? _storeViewLogic.hardCurrencySprite : _storeViewLogic.softCurrencySprite;
			}

			setStoreOfferColors (currencyOfferData.Offercardcolorbackground, currencyOfferData.Offercardcolorborder, currencyOfferData.Offercardcolorquantitybg);

			List<int> missionsNumbersToHighlight = new List<int> (currencyOfferData.Ftuemissionstohighlight);

			if (missionsNumbersToHighlight.Contains (ProfileManager.Instance.LocalProfileData.MainNarrativeThread))
			{
				_isHighlighted = true;
			}

			for (int i = 0; i < currencyOfferData.Ftuemissionsidtohighlight.Length; i++)
			{
				string currentMission = currencyOfferData.Ftuemissionsidtohighlight [i];

				if (currentMission != c_emptyHighlightConfig)
				{
					if (Singleton<MissionManager>.Instance.isMissionActive (currentMission) || Singleton<PassiveMissionManager>.Instance.isMissionActive (currentMission))
					{
						_isHighlighted = true;
					}
				}
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// True once Init has stored an IAP id for this card.
	/// </summary>
	bool IsIapProduct ()
	{
		return !_iapID.Equals (string.Empty);
	}

	/// <summary>
	/// Prepares the confirmation panel for the current state and leaves it hidden, so a caller that
	/// wants it visible must show it afterwards. Buyable shows the charged price (sale price when
	/// on sale, free text at zero) and a per-tab title; NotCashEnough shows the cannot-buy
	/// background and a message for the missing currency. Other states leave the panel's contents
	/// as they were.
	/// </summary>
	void ConfigureConfirmationGroup ()
	{
		switch (_offerState)
		{
			case StoreOfferState.Buyable:
				int finalCost = _isSale ? _saleCost : _cost;

				if (finalCost == 0)
				{
					_offerAcceptPriceText.text = I2.Loc.ScriptLocalization.Get (c_freeAmount);
				}
				else
				{
					_offerAcceptPriceText.text = Constants.GetCultureLocalizedAmount(finalCost);
				}

				switch (_storeTabsType)
				{
					case StoreTabsType.Departments:
						_offerActionTitleText.text = I2.Loc.ScriptLocalization.Get ("Store/Departments_Purchase_Confirmation");
						break;
					case StoreTabsType.Consumables:
						_offerActionTitleText.text = I2.Loc.ScriptLocalization.Get ("Store/Consumable_Purchase_Confirmation");
						break;
					case StoreTabsType.Currencies:
						_offerActionTitleText.text = I2.Loc.ScriptLocalization.Get ("Store/Currencies_Purchase_Confirmation");
						break;
					case StoreTabsType.Recruitment:
						_offerActionTitleText.text = I2.Loc.ScriptLocalization.Get ("Store/Recruitment_Purchase_Confirmation");
						break;
				}

				_offerConfirmationCanBuyBg.SetActive (true);
				_offerConfirmationCannotBuyBg.SetActive (false);

				break;
			case StoreOfferState.NotCashEnough:
				_offerConfirmationCanBuyBg.SetActive (false);
				_offerConfirmationCannotBuyBg.SetActive (true);

				_notEnoughCurrencyText.gameObject.SetActive (true);

				switch (_costType)
				{
					case CurrencyTypes.SoftCurrency:
						_notEnoughCurrencyText.text = I2.Loc.ScriptLocalization.Get (c_notEnoughSC);
						break;
					case CurrencyTypes.HardCurrency:
						_notEnoughCurrencyText.text = I2.Loc.ScriptLocalization.Get (c_notEnoughHC);
						break;
					default:
						GameLog.LogError ("The currency: " + _costType + " has no messaged configured ");
						break;
				}

				break;
		}

		_offerConfirmationObj.SetActive (false);
	}

	/// <summary>
	/// Rechecks affordability on each click, because the player's balance can change after Init. A
	/// Buyable offer the player can't afford becomes NotCashEnough, and it becomes Buyable again
	/// once they can; locked states are left as they are. The panel is rebuilt before it is shown,
	/// because ConfigureConfirmationGroup hides it.
	/// </summary>
	public void OnOfferClick ()
	{
		HideInfoButton ();

		if (IsIapProduct ())
		{
			// The callback is replaced on each IAP click, so the success handler belongs to the
			// card clicked last.
			Singleton<IAPManager>.Instance.onProcessPurchaseSuccess = () => { onIapOfferSuccess(); };
			Singleton<IAPManager>.Instance.PurchaseProductByID(_iapID);
		}
		else
		{
			int cantidadMonedasJugador = Singleton<SlotManager>.Instance.getCurrencyAmount (_costType);
			int finalCost = _isSale ? _saleCost : _cost;

			if (finalCost > cantidadMonedasJugador && _offerState == StoreOfferState.Buyable)
			{
				_offerState = StoreOfferState.NotCashEnough;
				ConfigureConfirmationGroup ();
			}

			if (finalCost <= cantidadMonedasJugador && _offerState == StoreOfferState.NotCashEnough)
			{
				_offerState = StoreOfferState.Buyable;
				ConfigureConfirmationGroup ();
			}

			if (_offerUnlockedObj != null)
			{
				_offerUnlockedObj.SetActive (false);
			}

			if (_offerConfirmationObj != null)
			{
				_offerConfirmationObj.SetActive (true);
			}

			// StoreScrollViewLogic is told which card opened its panel.
			_storeViewLogic.OnOfferClick (this);

			// Being short of currency plays the cancel sound; otherwise the select sound depends
			// on whether the store is in the hospital setting.
			if (_offerState == StoreOfferState.NotCashEnough)
			{
				Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonCancel);
			}
			else
			{
				if (_storeViewLogic.IsStoreInHospital ())
				{
					Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectHospital);
				}
				else
				{
					Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectSurgery);
				}
			}
		}
	}

	/// <summary>
	/// Called by IAPManager after a successful purchase. Packs without extra rewards play the
	/// hard-currency attractor effect from this card. If the profile no longer allows the offer,
	/// the card is hidden and the special-offer buttons are refreshed. Packs with rewards grant
	/// them through MissionManager and open a pop-up listing the base currency first, then each
	/// reward type with its amount.
	/// </summary>
	void onIapOfferSuccess()
	{
        bool iapHasReward = iapOfferHasReward();

		if (!iapHasReward)
		{
			_storeViewLogic.ContentLogic.SceneController.PlayUiVfx (GetComponent<RectTransform> (), VFXManager.UIVfXAttractor.AttractorType.HardCurrency, false);
		}

		StoreOfferCurrencyIAPEntriesData storeOfferCurrencyIAPData = null;
		if (DataManager.Instance.StoreOfferCurrencyIAPEntriesDataMap.TryGetValue(_storeOfferId, out storeOfferCurrencyIAPData))
		{
			if (!ProfileManager.Instance.LocalProfileData.canOfferIapProduct(storeOfferCurrencyIAPData))
			{
				gameObject.SetActive(false);
				
				_storeViewLogic.refreshSpecialOfferButtons();
			}
			
			if (iapHasReward)
			{
                Singleton<MissionManager>.Instance.giveStorePackRewards(storeOfferCurrencyIAPData.Iaprewardtype, storeOfferCurrencyIAPData.Iaprewardamount);

				PurchaseRewardPopUpModel popUpModel = new PurchaseRewardPopUpModel();
				popUpModel.titleLocKey = c_starterPackPopUpTitle;
				popUpModel.itemsToReward = new List<string>(storeOfferCurrencyIAPData.Iaprewardtype);
				popUpModel.itemToRewardAmount = new List<string>(storeOfferCurrencyIAPData.Iaprewardamount);
				// Inserting at index 0 in both lists keeps each reward type aligned with its
				// amount.
				popUpModel.itemsToReward.Insert(0, storeOfferCurrencyIAPData.Currencytypereturn);
				popUpModel.itemToRewardAmount.Insert(0, storeOfferCurrencyIAPData.Amountreturn.ToString());
				Singleton<PopUpManager>.Instance.ShowPopUp(popUpModel);
			}
		}
	}

	/// <summary>
	/// Buyable passes the id and _cost to the view logic to complete the purchase. NotCashEnough
	/// sends the player to the tab where the missing currency can be obtained: Consumables for soft
	/// currency and Currencies for any other. On the Currencies tab itself it does nothing. The
	/// panel closes in every case.
	/// </summary>
	public void OnAcceptOfferClick ()
	{				
		if (_storeViewLogic.IsStoreInHospital ())
		{
			Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectHospital);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectSurgery);
		}
	
		switch (_offerState)
		{
			case StoreOfferState.Buyable:
				_storeViewLogic.OnAcceptOfferClick (_storeOfferId, _cost, GetComponent<RectTransform>());
				break;
			case StoreOfferState.NotCashEnough:
				if (_storeTabsType != StoreTabsType.Currencies)
				{
					StoreTabsType type = _costType == CurrencyTypes.SoftCurrency ? StoreTabsType.Consumables : StoreTabsType.Currencies;

					_storeViewLogic.ContentLogic.SetStoreTabFromType (type);
				}
				break;
		}
			
		ResetOfferInformation ();
	}

	/// <summary>
	/// Closes the panel and reports the decline with an element id chosen by tab; any other tab
	/// reports an empty id.
	/// </summary>
	public void OnDeclineOfferClick ()
	{
		Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonCancel);

		ResetOfferInformation ();

		string analyticsElementName = string.Empty;

		switch (_storeTabsType)
		{
			case StoreTabsType.Departments:
				analyticsElementName = "STDP_001";
				break;
			case StoreTabsType.Consumables:
				analyticsElementName = "STCN_001";
				break;
			case StoreTabsType.Recruitment:
				analyticsElementName = "STRC_001";
				break;
			case StoreTabsType.Currencies:
				analyticsElementName = "STCR_001";
				break;
		}

		Singleton<AnalyticsManager>.Instance.UiElement (analyticsElementName);
	}

	/// <summary>
	/// Returns the card to its face: unlocked content shown and confirmation hidden. The null
	/// checks let cards without these objects call it.
	/// </summary>
	public void ResetOfferInformation ()
	{
		if (_offerUnlockedObj != null)
		{
			_offerUnlockedObj.SetActive (true);
		}

		if (_offerConfirmationObj != null)
		{
			_offerConfirmationObj.SetActive (false);
		}
	}

	/// <summary>
	/// Returns the info panel to idle only when it is open, so the animator gets no trigger
	/// otherwise.
	/// </summary>
	public void HideInfoButton ()
	{
		if (_isInfoDisplayed)
		{
			_infoButtonAnimator.SetTrigger ("Idle");
			_isInfoDisplayed = false;
		}
	}

	/// <summary>
	/// Presses are ignored while layer 0 of the animator is in a transition. Otherwise it plays the
	/// select sound, sends Show or Hide according to the current flag, and flips the flag; opening
	/// the panel also reports a per-tab analytics element id.
	/// </summary>
	public void OnInfoButtonPressed ()
	{
		if (_infoButtonAnimator != null && !_infoButtonAnimator.IsInTransition (0))
		{
			if (_storeViewLogic.IsStoreInHospital ())
			{
				Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectHospital);
			}
			else
			{
				Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectSurgery);
			}

			string animationTriggerStr = _isInfoDisplayed ? "Hide" : "Show";

			_infoButtonAnimator.SetTrigger (animationTriggerStr);

			_isInfoDisplayed = !_isInfoDisplayed;

			if (_isInfoDisplayed)
			{
				string analyticsElementName = string.Empty;

				switch (_storeTabsType)
				{
					case StoreTabsType.Departments:
						analyticsElementName = "STDP_006";
						break;
					case StoreTabsType.Consumables:
						analyticsElementName = "STCN_003";
						break;
					case StoreTabsType.Recruitment:
						analyticsElementName = "STRC_003";
						break;
					case StoreTabsType.Currencies:
						analyticsElementName = "STCR_003";
						break;
				}

				Singleton<AnalyticsManager>.Instance.UiElement (analyticsElementName);
			}
		}
	}

	/// <summary>
	/// Always plays the hospital select sound, since only department cards have a prerequisites
	/// button.
	/// </summary>
	public void OnPrerequisitesButtonPressed ()
	{
		Singleton<AnalyticsManager>.Instance.UiElement ("STDP_007");

		Singleton<AudioManager>.Instance.PlaySFX (AudioEventsType.ButtonSelectHospital);

		StartCoroutine (ShowPrerequisitesScene ());
	}

	/// <summary>
	/// Opens the prerequisites scene for the same instance number (_ownedAmount + 1) and the same
	/// validator that Init used to lock the card.
	/// </summary>
	IEnumerator ShowPrerequisitesScene ()
	{
		DepartmentPrerequisitesSceneModel prerequisitesSceneModel = new DepartmentPrerequisitesSceneModel ();
		prerequisitesSceneModel.CurrentDepartmentConfigData = _currentDepartmentData;
		prerequisitesSceneModel.DepartmentInstanceToCheck = _ownedAmount + 1;
		prerequisitesSceneModel.PrerequisiteValidator = _prerequisiditesValidator;

		yield return StartCoroutine (Singleton<SceneTransitionManager>.Instance.AddSceneAsync (SceneIndexEnum.PrerequisitesScene, prerequisitesSceneModel));
	}

	/// <summary>
	/// Looks the card's id up in the IAP map; ids that are not IAP packs count as having no reward.
	/// </summary>
	bool iapOfferHasReward()
    {
        StoreOfferCurrencyIAPEntriesData currencyOfferIapData;
        return DataManager.Instance.StoreOfferCurrencyIAPEntriesDataMap.TryGetValue(_storeOfferId, out currencyOfferIapData) && iapOfferHasReward(currencyOfferIapData);
    }

    /// <summary>
    /// A pack has a reward unless its reward-type list is empty or its first entry parses to
    /// MissionRewardType.Max; entries after the first are not checked.
    /// </summary>
    bool iapOfferHasReward(StoreOfferCurrencyIAPEntriesData iapOfferData)
    {
        if (iapOfferData.Iaprewardtype.Length == 0)
		{
			return false;
		}

		MissionRewardType rewardType = Constants.ParseEnum<MissionRewardType>(iapOfferData.Iaprewardtype[0]);
		if (iapOfferData.Iaprewardtype.Length > 0 && rewardType == MissionRewardType.Max)
		{
			return false;
		}
		
		return true;
    }
}
