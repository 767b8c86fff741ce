using System;

public class GodBoxSceneModel : SceneModel
{
	#region Fields

	// This scene's data
	public GodBoxDataData GodBoxData;

	// On open callback
	public Action OnOpenAction;

	// On close callback
	public Action OnCloseAction;
	#endregion

	#region Constructor

	// Constructor
	public GodBoxSceneModel() : base()
	{
		// Ties this model to the godbox scene so the transition system loads the matching scene.
		sceneIndex = SceneIndexEnum.GodBoxesScene;
	}
	#endregion
}
