/*
 * Scene model for the medical research topics window, carrying the hospital main view whose top
 * bar the controller sets.
 */
using UnityEngine;

public class ResearchTopicsWindowSceneModel : SceneModel
{
    public ResearchTopicsWindowSceneModel(HospitalMainViewController hospitalMainView)
    {
        sceneIndex = SceneIndexEnum.MedicalResearchScene;
        this.hospitalMainView = hospitalMainView;
    }

    public HospitalMainViewController hospitalMainView { get; private set; }
}
