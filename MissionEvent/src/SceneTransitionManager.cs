using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes and keeps the stack on screen: one main scene and the additive scenes
/// opened over it. A loaded scene's controller gets the caller's model through InitSequence and then
/// runs OnPostLoading (unless the caller starts it manually); the scene below loses its cameras and
/// gets OnFocus back when the scene over it closes.
/// </summary>
public class SceneTransitionManager : Singleton<SceneTransitionManager>
{
    private SceneController _currentSceneController;
    private readonly List<SceneController> _additiveScenes = new List<SceneController>();
    // Additive scenes still running InitSequence or OnPostLoading: they get no focus yet.
    private readonly HashSet<SceneController> _loadingScenes = new HashSet<SceneController>();
    // Main scenes left behind, for BackToLastScene.
    private readonly Stack<SceneModel> _mainSceneHistory = new Stack<SceneModel>();
    private bool _isInTransition = false;

    public MenuBeforeOperationEnum menuBeforeOperation { get; set; }

    public SceneController CurrentSceneController { get { return _currentSceneController; } }

    public bool IsAvailableForTransition()
    {
        return !_isInTransition;
    }

    public bool IsAnyAdditiveSceneActive()
    {
        _additiveScenes.RemoveAll(s => s == null);
        return _additiveScenes.Count > 0;
    }

    public bool IsAdditiveScene(SceneController controller)
    {
        return _additiveScenes.Contains(controller);
    }

    public SceneController GetLastSceneControllerOnScreen()
    {
        _additiveScenes.RemoveAll(s => s == null);
        return _additiveScenes.Count > 0 ? _additiveScenes[_additiveScenes.Count - 1] : _currentSceneController;
    }

    public SceneIndexEnum GetLastSceneIndexOnScreen()
    {
        SceneController last = GetLastSceneControllerOnScreen();
        return last != null && last.SceneModel != null ? last.SceneModel.sceneIndex : SceneIndexEnum.HospitalMainView;
    }

    public SceneController GetLastSceneControllerOnScreenOfType(SceneIndexEnum sceneIndex)
    {
        _additiveScenes.RemoveAll(s => s == null);
        for (int i = _additiveScenes.Count - 1; i >= 0; i--)
        {
            if (_additiveScenes[i].SceneModel != null && _additiveScenes[i].SceneModel.sceneIndex == sceneIndex)
            {
                return _additiveScenes[i];
            }
        }
        if (_currentSceneController != null && _currentSceneController.SceneModel != null && _currentSceneController.SceneModel.sceneIndex == sceneIndex)
        {
            return _currentSceneController;
        }
        return null;
    }

    /// <summary>
    /// The scene below the given one on the stack (the last on screen when none is given) turns its
    /// cameras on or off.
    /// </summary>
    public void ToggleLastSceneCamera(SceneController current, bool state)
    {
        SceneController below = SceneBelow(current);
        if (below != null)
        {
            below.ToggleCamerasOnOff(state);
        }
    }

    private SceneController SceneBelow(SceneController current)
    {
        _additiveScenes.RemoveAll(s => s == null);
        if (current == null)
        {
            return GetLastSceneControllerOnScreen();
        }
        int index = _additiveScenes.IndexOf(current);
        if (index < 0)
        {
            return _additiveScenes.Count > 0 ? _additiveScenes[_additiveScenes.Count - 1] : _currentSceneController;
        }
        return index > 0 ? _additiveScenes[index - 1] : _currentSceneController;
    }

    private static string GetSceneName(SceneIndexEnum sceneIndex)
    {
        // The first declared name of the value: aliases share the scene of the first name.
        foreach (System.Reflection.FieldInfo field in typeof(SceneIndexEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
        {
            if ((SceneIndexEnum)field.GetValue(null) == sceneIndex)
            {
                return field.Name;
            }
        }
        return sceneIndex.ToString();
    }

    /// <summary>
    /// Makes the scene already on screen at start (the intro) the current main scene and starts it.
    /// </summary>
    public IEnumerator StartFirstScene(SceneController controller)
    {
        _currentSceneController = controller;
        yield return StartCoroutine(controller.InitSequence(null));
        yield return StartCoroutine(controller.OnPostLoading());
    }

    /// <summary>
    /// Replaces every scene on screen with the given one. The work runs as this manager's own
    /// coroutine, so it goes on when the caller's scene is unloaded.
    /// </summary>
    public IEnumerator LoadSceneAsync(SceneIndexEnum sceneIndex, SceneModel model)
    {
        yield return StartCoroutine(LoadSceneRoutine(sceneIndex, model));
    }

    private IEnumerator LoadSceneRoutine(SceneIndexEnum sceneIndex, SceneModel model)
    {
        if (model == null)
        {
            model = new SceneModel();
        }
        model.sceneIndex = sceneIndex;
        _isInTransition = true;

        yield return StartCoroutine(DisposeAdditiveScenes());
        if (_currentSceneController != null)
        {
            if (_currentSceneController.SceneModel != null && _currentSceneController.SceneModel.sceneIndex != sceneIndex)
            {
                _mainSceneHistory.Push(_currentSceneController.SceneModel);
            }
            yield return StartCoroutine(_currentSceneController.OnDispose());
        }

        List<SceneController> before = new List<SceneController>(FindObjectsOfType<SceneController>());
        GameLog.Log("[SceneTransitionManager] Loading scene " + GetSceneName(sceneIndex));
        AsyncOperation operation = SceneManager.LoadSceneAsync(GetSceneName(sceneIndex), LoadSceneMode.Single);
        while (operation != null && !operation.isDone)
        {
            yield return null;
        }

        SceneController controller = FindNewController(before, GetSceneName(sceneIndex));
        _currentSceneController = controller;
        if (controller == null)
        {
            GameLog.LogError("[SceneTransitionManager] Scene " + GetSceneName(sceneIndex) + " has no scene controller");
            _isInTransition = false;
            yield break;
        }

        yield return StartCoroutine(controller.InitSequence(model));
        HideLoadingScreen();
        _isInTransition = false;
        // Screens disposed above may have turned input off; one opened in OnPostLoading may turn it off again.
        Singleton<InputManager>.Instance.ActivateInput();
        yield return StartCoroutine(controller.OnPostLoading());
    }

    public IEnumerator AddSceneAsync(SceneIndexEnum sceneIndex, SceneModel model, bool startManually = false, bool addToStack = true, bool animateTransition = false)
    {
        if (model == null)
        {
            model = new SceneModel();
        }
        model.sceneIndex = sceneIndex;
        yield return StartCoroutine(AddSceneAsync(model, addToStack, animateTransition, startManually));
    }

    /// <summary>
    /// Opens model.sceneIndex over the scenes on screen; it stays on the stack that the back button
    /// closes. A scene already on the stack is closed first, with the scenes over it. There is no
    /// transition animation, whatever addToStack and animateTransition say. With startManually the
    /// caller goes on once the scene is initialized, while its OnPostLoading runs.
    /// </summary>
    public IEnumerator AddSceneAsync(SceneModel model, bool addToStack, bool animateTransition, bool startManually = false)
    {
        yield return StartCoroutine(AddSceneRoutine(model, startManually));
    }

    private IEnumerator AddSceneRoutine(SceneModel model, bool startManually)
    {
        _isInTransition = true;
        // A scene already on the stack opens once: it and the scenes over it close first.
        _additiveScenes.RemoveAll(s => s == null);
        int open = _additiveScenes.FindIndex(s => s.SceneModel != null && s.SceneModel.sceneIndex == model.sceneIndex);
        if (open >= 0)
        {
            yield return StartCoroutine(DisposeAdditiveScenes(open));
        }
        List<SceneController> before = new List<SceneController>(FindObjectsOfType<SceneController>());
        GameLog.Log("[SceneTransitionManager] Adding scene " + GetSceneName(model.sceneIndex));
        AsyncOperation operation = SceneManager.LoadSceneAsync(GetSceneName(model.sceneIndex), LoadSceneMode.Additive);
        while (operation != null && !operation.isDone)
        {
            yield return null;
        }

        SceneController controller = FindNewController(before, GetSceneName(model.sceneIndex));
        if (controller == null)
        {
            GameLog.LogError("[SceneTransitionManager] Scene " + GetSceneName(model.sceneIndex) + " has no scene controller");
            _isInTransition = false;
            yield break;
        }

        _additiveScenes.Add(controller);
        _loadingScenes.Add(controller);
        yield return StartCoroutine(controller.InitSequence(model));
        _isInTransition = false;
        if (startManually)
        {
            StartCoroutine(FinishLoading(controller));
        }
        else
        {
            yield return StartCoroutine(FinishLoading(controller));
        }
    }

    private IEnumerator FinishLoading(SceneController controller)
    {
        yield return StartCoroutine(controller.OnPostLoading());
        _loadingScenes.Remove(controller);
    }

    public void CloseCurrentAdditiveScene()
    {
        if (IsAnyAdditiveSceneActive())
        {
            CloseAdditiveScene(_additiveScenes[_additiveScenes.Count - 1]);
        }
    }

    public void CloseAdditiveScene(SceneController controller)
    {
        if (controller == null || !_additiveScenes.Remove(controller))
        {
            return;
        }
        StartCoroutine(CloseAndFocus(controller, true));
    }

    public void CloseAllAditiveScenes()
    {
        StartCoroutine(CloseAll(true));
    }

    public void CloseAllAditiveScenesNoFocus()
    {
        StartCoroutine(CloseAll(false));
    }

    private IEnumerator CloseAll(bool focus)
    {
        _additiveScenes.RemoveAll(s => s == null);
        while (_additiveScenes.Count > 0)
        {
            SceneController top = _additiveScenes[_additiveScenes.Count - 1];
            _additiveScenes.RemoveAt(_additiveScenes.Count - 1);
            yield return StartCoroutine(CloseAndFocus(top, focus && _additiveScenes.Count == 0));
        }
    }

    private IEnumerator CloseAndFocus(SceneController controller, bool focus)
    {
        yield return StartCoroutine(DisposeScene(controller));
        SceneController nowOnTop = GetLastSceneControllerOnScreen();
        if (focus && nowOnTop != null && !_loadingScenes.Contains(nowOnTop))
        {
            nowOnTop.OnFocus();
        }
    }

    /// <summary>
    /// Goes back to the main scene shown before the current one, or reloads the current one when
    /// there is none.
    /// </summary>
    public IEnumerator BackToLastScene()
    {
        SceneModel model = _mainSceneHistory.Count > 0 ? _mainSceneHistory.Pop() : (_currentSceneController != null ? _currentSceneController.SceneModel : null);
        if (model == null)
        {
            yield break;
        }
        yield return StartCoroutine(LoadSceneAsync(model.sceneIndex, model));
        // Going back must not record the scene just left as one to go back to.
        if (_mainSceneHistory.Count > 0)
        {
            _mainSceneHistory.Pop();
        }
    }

    public IEnumerator ResetScene()
    {
        if (_currentSceneController == null || _currentSceneController.SceneModel == null)
        {
            yield break;
        }
        SceneModel model = _currentSceneController.SceneModel;
        yield return StartCoroutine(LoadSceneAsync(model.sceneIndex, model));
    }

    // Disposes the additive scenes from the top down, keeping the given number at the bottom.
    private IEnumerator DisposeAdditiveScenes(int keep = 0)
    {
        _additiveScenes.RemoveAll(s => s == null);
        while (_additiveScenes.Count > keep)
        {
            SceneController top = _additiveScenes[_additiveScenes.Count - 1];
            _additiveScenes.RemoveAt(_additiveScenes.Count - 1);
            yield return StartCoroutine(DisposeScene(top));
        }
    }

    private IEnumerator DisposeScene(SceneController controller)
    {
        if (controller == null)
        {
            yield break;
        }
        yield return StartCoroutine(controller.OnDispose());
        if (controller != null)
        {
            Destroy(controller.transform.root.gameObject);
        }
    }

    // The new controller that the loaded scene holds: two scenes loaded in the same frame each get their own.
    private static SceneController FindNewController(List<SceneController> before, string sceneName)
    {
        foreach (SceneController controller in FindObjectsOfType<SceneController>())
        {
            if (!before.Contains(controller) && controller.gameObject.scene.name == sceneName)
            {
                return controller;
            }
        }
        return null;
    }

    private static void HideLoadingScreen()
    {
        InitializationManager initialization = Singleton<InitializationManager>.Instance;
        if (initialization != null && initialization.LoadingScreenLogic != null)
        {
            initialization.LoadingScreenLogic.Hide();
        }
    }
}
