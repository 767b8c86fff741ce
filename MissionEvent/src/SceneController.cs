using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every screen's controller. SceneTransitionManager hands it its model through
/// InitSequence, then runs OnPostLoading; OnFocus and OnBackTransition come when it is on top again
/// or the back button is pressed, OnDispose before its scene goes away.
/// </summary>
public class SceneController : MonoBehaviour
{
    public const string c_singletonSceneName = "SingletonManagers";

    [SerializeField]
    protected Camera _UICameraForScene;
    [SerializeField]
    protected GameObject _vfxPoolForScene;

    protected bool _isInitialized = false;
    protected SceneModel _sceneModel;

    public SceneModel SceneModel { get { return _sceneModel; } }
    public Camera UICameraForScene { get { return _UICameraForScene; } }

    public virtual IEnumerator InitSequence(SceneModel model)
    {
        if (!_isInitialized)
        {
            _sceneModel = model;
            _isInitialized = true;
        }
        yield break;
    }

    public virtual IEnumerator OnPostLoading()
    {
        yield break;
    }

    /// <summary>
    /// Leaves this scene: an additive scene closes, a main scene goes back to the one before it.
    /// </summary>
    public virtual void OnBackTransition()
    {
        SceneTransitionManager transitionManager = Singleton<SceneTransitionManager>.Instance;
        if (transitionManager.IsAdditiveScene(this))
        {
            transitionManager.CloseAdditiveScene(this);
        }
        else
        {
            transitionManager.StartCoroutine(transitionManager.BackToLastScene());
        }
    }

    public virtual void OnFocus()
    {
        ToggleCamerasOnOff(true);
    }

    public virtual IEnumerator OnDispose()
    {
        yield break;
    }

    /// <summary>
    /// The device's back key goes to the scene on top, once it is initialized. With a pop-up open it
    /// closes the pop-up only, unless that pop-up can't be closed from the back transition.
    /// </summary>
    public virtual void Update()
    {
        SceneTransitionManager transitionManager = Singleton<SceneTransitionManager>.Instance;
        if (_isInitialized && Input.GetKeyDown(KeyCode.Escape) && transitionManager != null && transitionManager.GetLastSceneControllerOnScreen() == this)
        {
            if (Singleton<PopUpManager>.Instance.IsAnyActivePopUp())
            {
                Singleton<PopUpManager>.Instance.CloseCurrentPopUp(true);
            }
            else
            {
                OnBackTransition();
            }
        }
    }

    /// <summary>
    /// Turns on or off every camera of this scene's object tree, except the ones given.
    /// </summary>
    public virtual void ToggleCamerasOnOff(bool state, params Camera[] camerasToIgnore)
    {
        foreach (Camera sceneCamera in GetComponentsInChildren<Camera>(true))
        {
            if (camerasToIgnore != null && System.Array.IndexOf(camerasToIgnore, sceneCamera) >= 0)
            {
                continue;
            }
            sceneCamera.enabled = state;
        }
    }

    public virtual void PlayUiVfx(RectTransform targetTransform, VFXManager.UIVfXAttractor.AttractorType uiAttractorType = VFXManager.UIVfXAttractor.AttractorType.None, bool singleInstance = true)
    {
    }

    public virtual void PlayWorldUiVfx(Transform targetTransform, VFXManager.UIVfXAttractor.AttractorType uiAttractorType = VFXManager.UIVfXAttractor.AttractorType.None, bool singleInstance = true)
    {
    }

    /// <summary>
    /// Loads the managers' scene beside this one, waits until the game is initialized, and then
    /// starts this scene as the first one on screen.
    /// </summary>
    protected IEnumerator LoadSingletonScene()
    {
        GameLog.Log("Loading the singleton managers scene");
        AsyncOperation operation = SceneManager.LoadSceneAsync(c_singletonSceneName, LoadSceneMode.Additive);
        while (operation != null && !operation.isDone)
        {
            yield return null;
        }

        while (Singleton<InitializationManager>.Instance == null || !Singleton<InitializationManager>.Instance.IsInitializationReady)
        {
            yield return null;
        }

        yield return StartCoroutine(Singleton<SceneTransitionManager>.Instance.StartFirstScene(this));
    }
}
