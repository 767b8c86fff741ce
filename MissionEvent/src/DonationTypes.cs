using UnityEngine;

/// <summary>
/// Donation currencies: SoftCurrency is 0, HardCurrency 1 and Max 2.
/// </summary>
public enum DonationTypes
{
    SoftCurrency = 0, 
    HardCurrency,
    Max
}
