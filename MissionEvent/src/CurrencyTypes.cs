using UnityEngine;

/// <summary>
/// Four currencies valued 0 to 3, with Max at 4, just past EventCurrency.
/// </summary>
public enum CurrencyTypes
{
    SoftCurrency = 0,
    HardCurrency,
    Reputation,
    EventCurrency
    ,Max
}
