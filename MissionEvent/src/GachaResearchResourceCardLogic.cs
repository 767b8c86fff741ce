/*
 * Fills a gacha card with a research resource's amount, localized name and optional description,
 * and loads its icon from an asset bundle.
 */
using UnityEngine;
using UnityEngine.UI;



public class GachaResearchResourceCardLogic : GachaBaseCardLogic
{
	private const string c_localizationCategory = "Store/";
	private const string c_descriptionSuffix = "_Desc";

	[SerializeField] private Image _resourceImage;
	[SerializeField] private Text _resourceName;
	[SerializeField] private Text _resourceDescription;
	[SerializeField] private Text _resourceAmount;

	/// <summary>
	/// Entries are matched to ResearchResourceType by enum value, so the order must follow the
	/// enum.
	/// </summary>
	[SerializeField() ,Header("Image entries for ResearchResourceType enum.")] 
	private string[] _resourceIcons = new string[3];


	public void ConfigureCard(int amount, ResearchResourceType type)
	{
		ToggleAnimation(false);

		_resourceAmount.text = amount.ToString();
		// The key is "Store/" plus the enum name; the description adds "_Desc" to that key.
		_resourceName.text = I2.Loc.ScriptLocalization.Get(c_localizationCategory + type.ToString());
		// A new loader component is added to this object on each ConfigureCard call.
		var loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
		// The enum value picks the entry: a type of value 1 appends _resourceIcons[1] to
		// _pathToAsset; a value of 3 or more is out of range for the default array.
		loader.LoadAssetIntoImage(_resourceImage, _pathToAsset + _resourceIcons[(int)type], _assetBundleName);

		if (_resourceDescription != null)    // This is a portable prefab so if in other scenes where no one cares about quesition mark button
		{
			_resourceDescription.text = I2.Loc.ScriptLocalization.Get(c_localizationCategory + type.ToString() + c_descriptionSuffix);
		}
	}
}
