/*
 * Shows the build-new-floor panel for the expansion floor. It fills in the title, price and
 * currency icon, and each frame it decides whether the build button's child objects are shown.
 * UpdateStaticValues must run first, because it finds the build button, caches its children and
 * sets the room data and bundle id that Update reads.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class HospitalFloorUiConfig : DepartmentUiConfig
{
	[Header("Hospital Floor UI")]
	[SerializeField] private Text _buildFloorText;
	[SerializeField] private Text _floorPriceText;
	[SerializeField] private Image _currencyIcon;
	[SerializeField] private Sprite _softCurrencyIcon;
	[SerializeField] private Sprite _hardCurrencyIcon;
	[SerializeField] private DepartmentPrerequisiteValidationLogic _prerequisitesValidator;

	private const string _c_buildFloorTitleKey = "DepartmentInfo/Build_New_Floor";
	
	private DepartmentDataEntriesData _roomData;
	/// <summary>
	/// Starts empty so the loop in Update does nothing before the children are cached.
	/// </summary>
	private GameObject[] _internalBuildButtonObjects = new GameObject[0];
	private SingleTouchButton _buildButton;
	private string _bundleId;
	
	private void Update()
	{
		bool canBuy = false;
		int departmentFloorNumber = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EXPANSION_FLOOR, 0);

		// Prerequisites are checked again every frame using the current owned floor count.
		_prerequisitesValidator.InitPrerequisitesData(_roomData, departmentFloorNumber);
		canBuy = _prerequisitesValidator.AreAllPrerequisitesDone() && Singleton<SlotManager>.Instance.canBuyBundle(_bundleId);

		// The button stays clickable in any frame when the scene is neither in selection state nor
		// in edit mode, whether or not the floor can be bought.
		_buildButton.interactable =
			!DepartmentObjectLogic.Container.GridLogic.SceneController.IsInSelectionState() &&
			!DepartmentObjectLogic.Container.GridLogic.SceneController.IsInEditMode;

		foreach(GameObject internalButtonObject in _internalBuildButtonObjects)
		{
			if(internalButtonObject != null)
			{
				// Buyability only shows or hides the button's children; null entries are skipped.
				internalButtonObject.SetActive(canBuy);
			}
		}
	}

	public void UpdateStaticValues()
	{
		_buildFloorText.text = ScriptLocalization.Get(_c_buildFloorTitleKey);
		// Inactive children are included, so a hidden button is still found.
		_buildButton = roomUiActiveGroup.GetComponentInChildren<SingleTouchButton>(true);

		// store build button internal child gameobjects
		_internalBuildButtonObjects = new GameObject[_buildButton.transform.childCount];
		for(int i = 0; i < _buildButton.transform.childCount; ++i)
		{
			_internalBuildButtonObjects[i] = _buildButton.transform.GetChild(i).gameObject;
		}

		if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(DepartmentType.EXPANSION_FLOOR, out _roomData))
		{
			int departmentFloorNumber = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EXPANSION_FLOOR, 0);

			_prerequisitesValidator.InitPrerequisitesData(_roomData, departmentFloorNumber);

			// The owned count indexes the validator, but the bundle uses count minus one: with 2
			// floors owned, the bundle for index 1 is priced.
			_bundleId = SlotManager.departmentStoreId(DepartmentType.EXPANSION_FLOOR, departmentFloorNumber-1);
			int price;
			CurrencyTypes priceCurrency;
			Singleton<SlotManager>.Instance.getBundlePrice(_bundleId, out price, out priceCurrency);

			_floorPriceText.text = Constants.GetCultureLocalizedAmount(price);

			// Any currency other than soft or hard leaves the icon as it was.
			switch (priceCurrency)
			{
				case CurrencyTypes.SoftCurrency:
					{
						_currencyIcon.sprite = _softCurrencyIcon;
						break;
					}
				case CurrencyTypes.HardCurrency:
					{
						_currencyIcon.sprite = _hardCurrencyIcon;
						break;
					}
			}

			// Runs one pass now so the button state is correct before the next frame.
			Update();
		}
	}
}
