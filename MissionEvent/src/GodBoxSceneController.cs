using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GodBoxSceneController : SceneController
{
	#region Fields

	// Loader for the scene
	[SerializeField]
	private AssetLoaderAsyncOperation _loader;

	// Dialog object prefab
	[SerializeField]
	private GodBoxDialog _dialogObjectPrefab;

	// Instanced dialog object
	private GodBoxDialog _dialogObject;

	// Avatar position pivots
	[SerializeField]
	private Transform[] _pivotPoints = new Transform[9];

	// This scene's model
	private GodBoxSceneModel _godboxModel;
	#endregion

	#region Methods

	// Begin the logic of the scene
	public override IEnumerator InitSequence(SceneModel model)
	{
		_sceneModel = model;
		_godboxModel = model as GodBoxSceneModel;

		// The overlay is hidden and the scene marked ready only after loading finishes, even if
		// loading failed and stopped early.
		yield return StartCoroutine(LoadGodBox());

		// Hide loading overlay
		InitializationManager.Instance.HideServerLoadingOverlay();

		// We are ready to interact with the scene
		_isInitialized = true;
	}

	// Load the current godbox
	IEnumerator LoadGodBox()
	{
		_loader.Init(_godboxModel.GodBoxData.Godboxpath, "None", true);
		// Polls once per frame until the async load completes.
		while (!_loader.IsDone)
		{
			yield return null;
		}

		if (_loader.LoadedObject == null)
		{
			GameLog.LogError("The godbox prefab: " + _godboxModel.GodBoxData.Godboxpath + " Couldn't be loaded!");
			yield break;
		}
		
		// Instance the godbox and prepare it
		GameObject targetGodBoxInstancedOject = Object.Instantiate(_loader.LoadedObject, Vector3.zero, Quaternion.identity) as GameObject;
		GodBoxElement targetGodBoxInstance = targetGodBoxInstancedOject.GetComponent<GodBoxElement>();
		if (targetGodBoxInstance != null)
		{
			RectTransform godboxRectTransform = targetGodBoxInstance.GetComponent<RectTransform>();
			// Parenting to this canvas object and zeroing both offsets stretches the box to fill
			// its anchors; SetAsLastSibling draws it above earlier children.
			godboxRectTransform.SetParent(this.transform);
			godboxRectTransform.transform.SetAsLastSibling();
			godboxRectTransform.localScale = Vector3.one;
			godboxRectTransform.offsetMax = Vector2.zero;
			godboxRectTransform.offsetMin = Vector2.zero;
			
			// And initialize it
			targetGodBoxInstance.Initialize(this);
		}
		else
		{
			GameLog.LogError("Godbox: " + _godboxModel.GodBoxData.Godboxpath + " doesn't have a GodBoxElement script or doesn't exist!");
			yield break;
		}

		// If the godbox has a valid dialog text, instantiate the dialog object
		InitializeDialogBox();

		// If we have an open callback, invoke it
		if (_godboxModel.OnOpenAction != null)
		{
			_godboxModel.OnOpenAction.Invoke();
		}
	}

	// Create the dialog box for the godbox
	private void InitializeDialogBox()
	{
		// "NONE" in the data means no speech bubble for this godbox.
		if (_godboxModel.GodBoxData.Godboxtextkey == "NONE")
		{
			return;
		}

		// Check that the location is valid
		if (_godboxModel.GodBoxData.Godboxlocation >= _pivotPoints.Length)
		{
			GameLog.LogError("Trying to use pivot position: " + _godboxModel.GodBoxData.Godboxlocation + ", but it hasn't been set up!");
			return;
		}

		// Initialize it and set it up to the correct transformation
		_dialogObject = Instantiate(_dialogObjectPrefab);
		_dialogObject.transform.SetParent(this.transform);
		_dialogObject.transform.SetAsLastSibling();
		_dialogObject.transform.position = _pivotPoints[_godboxModel.GodBoxData.Godboxlocation].position;
		_dialogObject.transform.localScale = Vector3.one;
		_dialogObject.transform.localRotation = Quaternion.identity;

		// Apply the data to the dialog object
		_dialogObject.Initialize(_godboxModel.GodBoxData);
	}

	// When we transition back from another scene
	public override void OnBackTransition()
	{
	}

	// Close button interaction
	public void OnCustomBackTranstion()
	{
		// Closing does nothing until InitSequence has finished and no transition is in progress.
		if (_isInitialized && SceneTransitionManager.Instance.IsAvailableForTransition())
		{
			// Closes only the topmost layer: a popup first, then an additive scene, and otherwise
			// goes back a scene.
			if (PopUpManager.Instance.IsAnyActivePopUp())
			{
				PopUpManager.Instance.CloseCurrentPopUp(true);
			}
			else if (SceneTransitionManager.Instance.IsAnyAdditiveSceneActive())
			{
				SceneTransitionManager.Instance.CloseCurrentAdditiveScene();
			}
			else
			{
				StartCoroutine(SceneTransitionManager.Instance.BackToLastScene());
			}
		}
	}

	// Call to close this godbox
	public void RequestGodboxClose()
	{
		// The close callback runs even if OnCustomBackTranstion did nothing because the scene was
		// busy or not yet initialized.
		OnCustomBackTranstion();
		if (_godboxModel.OnCloseAction != null)
		{
			_godboxModel.OnCloseAction.Invoke();
		}
	}

	// Execute after the loading
	public override IEnumerator OnPostLoading()
	{
		// Other input stays off while the godbox is open; OnDispose turns it back on.
		Singleton<InputManager>.Instance.DeactivateInput(true);
		yield break;
	}

	// When we are being closed
	public override IEnumerator OnDispose()
	{
		Singleton<InputManager>.Instance.ActivateInput();
		yield break;
	}
	#endregion
}
