/*
 * Fills one gacha reward card for a consumable with its amount, a localized name, an optional
 * localized description, and an icon loaded asynchronously. Campaign and Insurance amounts are
 * taken as minutes and shown as formatted time, so 90 becomes a 1:30:00 span before formatting.
 * Every other type shows the plain number.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaConsumableCardLogic : GachaBaseCardLogic
{
    [SerializeField] private Image _consumableImage;
    [SerializeField] private Text _consumableName;
    [SerializeField] private Text _consumableDescription;
    [SerializeField] private Text _consumableAmount;
    [SerializeField, Header("Image entries for ConsumableType enum.")] private string[] _consumableIcons = new string[10];
    private const string c_localizationCategory = "Store/";
    private const string c_descriptionSuffix = "_Desc";

    public void ConfigureCard(int amount, ConsumableType type)
    {
        ToggleAnimation(false);
        if (type == ConsumableType.Campaign || type == ConsumableType.Insurance)
        {
            TimeSpan matchTime = new TimeSpan(0, amount, 0);
            Constants.formatTimeAndSetText(_consumableAmount, matchTime, false);
        }
        else
            _consumableAmount.text = amount.ToString();
        _consumableName.text = ScriptLocalization.Get(c_localizationCategory + type.ToString());
        AssetLoaderAsyncOperation assetOp = gameObject.AddComponent<AssetLoaderAsyncOperation>();
        // The enum's integer value indexes _consumableIcons directly, so the array needs one entry
        // per ConsumableType value, in enum order.
        assetOp.LoadAssetIntoImage(_consumableImage, _pathToAsset + _consumableIcons[(int)type], _assetBundleName);
        // The description text is optional on some card layouts, so it is skipped when not
        // assigned.
        if (_consumableDescription != null)
        {
            _consumableDescription.text = ScriptLocalization.Get(c_localizationCategory + type.ToString() + c_descriptionSuffix);
        }
        
    }
}
