/*
 * StoreRewardEntry holds the display data for one reward. The model carries either consumable or
 * resource offer data, and IsResource, false by default, chooses which one is read.
 */
using SelriNex.Unity.Helpers;

public class StoreRewardEntry
{
    public string itemName;
    public string itemDesc;
    public int itemAmount;
    public string imagePath;
    public string imageBundle;
}

public class StoreRewardPopUpModel : PopUpModel
{
    public StoreOfferConsumableEntriesData itemData;
    public ResourcesOffersDataEntriesData resourceData;

    public HospitalMainViewController hospitalController;

    public StoreRewardPopUpModel()
    {
        popUpIndex = PopUpSceneIndex.StoreRewardPopUpScene;
        IsResource = false;
    }

    public bool IsResource { set; get; }
}
