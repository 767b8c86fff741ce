/*
 * Plain integer fields for ad, gacha ad and hard currency settings, with no logic.
 */
using UnityEngine;

public class SpilGameConfig
{
    public int maxAds;
    public int hourLapse;
    public int hardCurrencyAmount;
    public int maxGachaAds;
    public int gachaHourLapse;
}
