/*
 * On wake, fills a department unlock reward card once. It looks up the config for the chosen
 * department type, then shows the department's localized name, the price of the matching store
 * bundle and a currency icon. If the type has no config, the labels keep their inspector values.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class EventDepartmentUnlockReward : MonoBehaviour
{
    #region Inspector field

    [SerializeField]
    Text _departmentTitle;
    [SerializeField]
    Text _departmentCost;
    [SerializeField]
    Image _priceIcon;
    [SerializeField]
    DepartmentType _departmentType;

    [SerializeField]
    Sprite _hardCurrencySprite;
    [SerializeField]
    Sprite _softCurrencySprite;
    #endregion


    private void Awake()
    {
        DepartmentDataEntriesData departmentData;
        if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(_departmentType, out departmentData))
        {
            int priceCost = 0;
            CurrencyTypes currency = CurrencyTypes.SoftCurrency;
            // The owned count serves as the store index: with two rooms of this type owned, the
            // price comes from the id built from the type and 2.
            int departmentIndex = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(departmentData.DEPARTMENTTYPE);
            _departmentTitle.text = ScriptLocalization.Get(departmentData.Namelocalizedkey);
            Singleton<SlotManager>.Instance.getBundlePrice(SlotManager.departmentStoreId(departmentData.DEPARTMENTTYPE, departmentIndex), out priceCost, out currency);
            _departmentCost.text = Constants.GetCultureLocalizedAmount(priceCost);
            // Any currency other than hard currency gets the soft sprite.
            _priceIcon.sprite = currency == CurrencyTypes.HardCurrency ? _hardCurrencySprite : _softCurrencySprite;
        }
    }
}
