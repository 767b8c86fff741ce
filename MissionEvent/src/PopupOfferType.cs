/// <summary>
/// What a popup offer row grants; stored in the data as the number.
/// </summary>
public enum PopupOfferType
{
	Consumable,
	Cash,
	Gacha
}
