using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GodBoxElement : MonoBehaviour
{
	#region Fields

	// Reference to the scene controller
	private GodBoxSceneController _sceneController;

	// Initialized check
	private bool _isInitialized;
	#endregion

	#region Methods

	// Initialize the Godbox
	public void Initialize(GodBoxSceneController sceneController)
	{
		_sceneController = sceneController;
		_isInitialized = true;
	}

	// When we interact with the Godbox
	public void OnInteraction()
	{
		if (!_isInitialized)
		{
			// Without the controller reference there is nothing to ask for a close, so interaction
			// before Initialize is ignored.
			GameLog.LogError("Trying to interact with godbox when it hasn't been initialized yet!");
			return;
		}
		_sceneController.RequestGodboxClose();
	}
	#endregion
}
