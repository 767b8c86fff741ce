/*
 * Fills one gacha reward card for currency with the amount, a fixed cash label and a fixed
 * soft-currency icon, so every currency type looks the same.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GachaCurrencyCardLogic : GachaBaseCardLogic
{
    [SerializeField] private Image _currencyImage;
    [SerializeField] private Text _currencyName;
    [SerializeField] private Text _currencyAmount;

    public void ConfigureCard(int amount, CurrencyTypes type)
    {
        ToggleAnimation(false);

        _currencyAmount.text = amount.ToString();
        _currencyName.text = ScriptLocalization.Get("SurgeryMenus/Menu_Score_Cash_Label");
        AssetLoaderAsyncOperation assetOp = gameObject.AddComponent<AssetLoaderAsyncOperation>();
        assetOp.LoadAssetIntoImage(_currencyImage, _pathToAsset + "SoftCurrency_3", _assetBundleName);
    }
}
