/*
 * Exposes one inspector-assigned GameObject read-only through StoreHCAdsOffer.
 */
using UnityEngine;

public class StoreSpecialAdsOffer : MonoBehaviour
{
    [SerializeField]
    private GameObject _storeHCAdsOffer;
    public GameObject StoreHCAdsOffer
    {
        get { return _storeHCAdsOffer; }
    }
}
