using System.Collections.Generic;

/// <summary>
/// Model of the hospital main view. departmentsTypeList, when it holds one type per grid slot,
/// lays the grid out from it instead of from the profile; ShowEpisodeCollectionOnLoad opens the
/// episode collection once the view has loaded.
/// </summary>
public class HospitalMainViewModel : SceneModel
{
    public List<DepartmentType> departmentsTypeList;
    public bool ShowEpisodeCollectionOnLoad;
}
