/// <summary>
/// Base scene payload, where sceneIndex names the scene the model is built for.
/// </summary>
public class SceneModel
{
	public SceneIndexEnum sceneIndex;
}
