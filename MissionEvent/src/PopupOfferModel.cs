/// <summary>
/// Scene model for the welcome offer scene, carrying the hospital controller and title key.
/// </summary>
public class PopupOfferModel : SceneModel
{
    public HospitalMainViewController HospitalController;
    public string titleTextKey;

    public PopupOfferModel()
    {
        sceneIndex = SceneIndexEnum.WelcomeOffer;
    }
}
