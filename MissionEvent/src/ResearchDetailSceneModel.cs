/*
 * Holds the node id, hospital view controller and tutorial-highlight request passed into the
 * research detail scene.
 */
using UnityEngine.SceneManagement;

public class ResearchDetailSceneModel : SceneModel {
    public HospitalMainViewController sceneController;
    public string nodeId;
    public bool RequestTutorialHighlightSequence { get; set; }

    public ResearchDetailSceneModel() {
        RequestTutorialHighlightSequence = false;
    }
}
