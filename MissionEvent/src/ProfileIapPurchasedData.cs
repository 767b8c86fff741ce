/// <summary>
/// Counts how many times one IAP bundle, keyed by its id, was bought; the count stays settable.
/// </summary>
public class ProfileIapPurchasedData
{
    public ProfileIapPurchasedData(string bundleId, int timesBought)
    {
        IapBundleId = bundleId;
        TimesPurchased = timesBought;
    }

    public string IapBundleId {get;set;}
    public int TimesPurchased { get; set; }
}
