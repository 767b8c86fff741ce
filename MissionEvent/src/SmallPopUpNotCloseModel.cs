/// <summary>
/// Small-pop-up options that select the scene for the version that cannot be closed.
/// </summary>
public class SmallPopUpNotCloseModel : SmallPopUpModel
{
    public SmallPopUpNotCloseModel()
    {
        popUpIndex = PopUpSceneIndex.BaseSmallPopUpNotClose;
    }
}
