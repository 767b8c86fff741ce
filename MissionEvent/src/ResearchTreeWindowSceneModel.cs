/// <summary>
/// Carries the topic status and an optional hospital view into the research tree scene, with the
/// scene index fixed to MedicalResearchTreeScene. Both values are set only by the constructor.
/// </summary>
public class ResearchTreeWindowSceneModel : SceneModel
{
    public ResearchTreeWindowSceneModel(ResearchTopicStatus topicStatus, HospitalMainViewController hospitalMainView)
    {
        researchTopicStatus = topicStatus;
        this.hospitalMainView = hospitalMainView;
        sceneIndex = SceneIndexEnum.MedicalResearchTreeScene;
    }

    public HospitalMainViewController hospitalMainView { get; private set; }
    public ResearchTopicStatus researchTopicStatus { get; private set; }

}
