/// <summary>
/// Reasons handed to the SDK wallet and inventory with each change.
/// </summary>
public static class PlayerDataUpdateReasons
{
    /// <summary>
    /// These strings, not the constant names, are what the wallet and inventory receive, so editing
    /// a value changes the reason handed over for that kind of change, while renaming a constant
    /// leaves it as it was.
    /// </summary>
    public const string BonusFeatures = "Bonus Features";
    public const string ClientServerMismatch = "Client Server Mismatch";
    public const string Collection = "Collection";
    public const string EventEnded = "Event Ended";
    public const string EventReward = "Event Reward";
    public const string Gift = "Gift";
    public const string IAP = "IAP";
    public const string InitialValue = "Initial Value";
    public const string ItemBought = "Item Bought";
    public const string ItemUpgrade = "Item Upgrade";
    public const string PlayerLevelUp = "Player Level Up";
    public const string Rush = "Rush";
    public const string ServerUpdate = "Server Update";
}
