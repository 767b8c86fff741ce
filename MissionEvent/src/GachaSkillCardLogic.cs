/*
 * Fills one gacha reward card for a training item from its data entry: amount, localized name, a
 * type icon sprite, and a rank color applied to two images. The image asset loads at once only
 * when the object is active in the hierarchy. Otherwise Start loads it later from the data stored
 * at the end of ConfigureCard, and _imageLoaded keeps it to a single load. So on an inactive card,
 * ConfigureCard must run before Start.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GachaSkillCardLogic : GachaBaseCardLogic
{
    [SerializeField] private Image _currencyImage;

    [SerializeField] private Image _currencyIcon;
    [SerializeField] private Text _currencyName;
    [SerializeField] private Text _currencyAmount;

    [Header("Rarity Display Configuration")]
    public Image Rarity;
    public Image RarityShieldBorder;

    public Color RarityNoneTextColor;

    public Color RaritySilverTextColor;

    public Color RarityGoldTextColor;

    [Header("Training Type Configuration")]
    public Sprite _iconSkill;
    public Sprite _iconDedication;
    public Sprite _iconEmpathy;

    private TrainingCardEntriesData _cardData;
    private bool _imageLoaded;

    public void ConfigureCard(TrainingCardEntriesData data)
    {
        ToggleAnimation(false);
        _currencyAmount.text = data.Amount.ToString();
        _currencyName.text = ScriptLocalization.Get("Store/Training_" + data.TRAININGITEMTYPES.ToString());

        //Do not try load assets if the game object is disabled
        if (gameObject.activeInHierarchy)
        {
            AssetLoaderAsyncOperation assetOp = gameObject.AddComponent<AssetLoaderAsyncOperation>();
            assetOp.LoadAssetIntoImage(_currencyImage, data.Imageasset, data.Imagebundle);
            _imageLoaded = true;
        }

        //Config Rarity Stuffs
        Color rarity = default(Color);
        switch (data.STAFFRANK)
        {
            case (StaffRank.NONE):
                rarity = RarityNoneTextColor;
                break;
            case (StaffRank.SILVER):
                rarity = RaritySilverTextColor;
                break;
            case (StaffRank.GOLD):
                rarity = RarityGoldTextColor;
                break;
        }

        // Types not listed leave the icon's current sprite unchanged.
        switch (data.TRAININGITEMTYPES)
        {
            case (TrainingItemTypes.Skill):
                _currencyIcon.sprite = _iconSkill;
                break;

            case (TrainingItemTypes.Dedication):
                _currencyIcon.sprite = _iconDedication;
                break;

            case (TrainingItemTypes.Empathy):
                _currencyIcon.sprite = _iconEmpathy;
                break;
        }

        Rarity.color = rarity;
        RarityShieldBorder.color = rarity;

        _cardData = data;
    }

    void Start()
    {
        if (!_imageLoaded)
        {
            AssetLoaderAsyncOperation assetOp = gameObject.AddComponent<AssetLoaderAsyncOperation>();
            assetOp.LoadAssetIntoImage(_currencyImage, _cardData.Imageasset, _cardData.Imagebundle);
            _imageLoaded = true;
        }
    }

    /// <summary>
    /// Reports the type from the most recent ConfigureCard call.
    /// </summary>
    public TrainingItemTypes getTrainingItemType() { return _cardData.TRAININGITEMTYPES; }
}
