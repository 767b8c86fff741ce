/// <summary>
/// A scene model whose only setup points sceneIndex at the tutorial list scene.
/// </summary>
public class TutorialListSceneModel : SceneModel
{
    public TutorialListSceneModel()
    {
        this.sceneIndex = SceneIndexEnum.TutorialListScene;
    }
}
