/*
 * Carries the scene controller and the ordered offer ids that the store-offer pop-up pairs with
 * its items.
 */
using System.Collections.Generic;

public class StoreOfferPopUpModel : PopUpModel
{
    public HospitalMainViewController HospitalController;
    public List<string> OfferId = new List<string>();

    public StoreOfferPopUpModel()
    {
        popUpIndex = PopUpSceneIndex.StoreOfferPopUp;
    }
}
