using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens one pop-up at a time. ShowPopUp while a pop-up is open queues the model; closing the
/// current pop-up opens the next queued one. A pop-up scene is loaded by the model's popUpIndex and
/// its controller registers itself in Awake (SetPopUpController), which hands it the model.
/// </summary>
public class PopUpManager : Singleton<PopUpManager>
{
    private const int c_popUpSortOrder = 100;
    private const int c_errorPopUpSortOrder = 200;

    private readonly Queue<PopUpModel> _queuedPopUps = new Queue<PopUpModel>();
    // Controllers registered to stay loaded, reused the next time their pop-up opens.
    private readonly Dictionary<PopUpSceneIndex, PopUpController> _loadedPopUps = new Dictionary<PopUpSceneIndex, PopUpController>();

    private PopUpModel _currentModel;
    private PopUpController _currentPopUpController;

    public PopUpController CurrentPopUpController { get { return _currentPopUpController; } }

    public void init()
    {
        GameLog.Log("[PopUpManager] Ready, " + _queuedPopUps.Count + " pop-ups queued");
    }

    // A pop-up still loading is not active yet: it has no controller to answer for it.
    public bool IsAnyActivePopUp()
    {
        return _currentPopUpController != null;
    }

    public void ShowPopUp(PopUpModel model)
    {
        if (model == null)
        {
            GameLog.LogError("[PopUpManager] ShowPopUp called without a model");
            return;
        }

        if (_currentModel != null)
        {
            _queuedPopUps.Enqueue(model);
            return;
        }

        OpenPopUp(model);
    }

    private void OpenPopUp(PopUpModel model)
    {
        _currentModel = model;
        _currentPopUpController = null;

        PopUpController loaded;
        if (_loadedPopUps.TryGetValue(model.popUpIndex, out loaded) && loaded != null)
        {
            // It opens on the next frame, as a loaded scene does, so a second close from the pop-up
            // just closed leaves it open.
            StartCoroutine(OpenLoadedPopUp(loaded));
            return;
        }

        GameLog.Log("[PopUpManager] Loading pop-up scene " + model.popUpIndex);
        SceneManager.LoadSceneAsync(model.popUpIndex.ToString(), LoadSceneMode.Additive);
    }

    private IEnumerator OpenLoadedPopUp(PopUpController loaded)
    {
        yield return null;
        loaded.gameObject.SetActive(true);
        InitCurrentPopUp(loaded);
    }

    /// <summary>
    /// Called by each pop-up controller in its Awake. The controller becomes the current pop-up and
    /// gets the model waiting for it; with keepLoaded it stays loaded after closing for later reuse.
    /// </summary>
    public void SetPopUpController(PopUpController controller, bool keepLoaded = false)
    {
        if (keepLoaded && _currentModel != null)
        {
            _loadedPopUps[_currentModel.popUpIndex] = controller;
        }

        if (_currentModel == null)
        {
            // Nothing is waiting for it: a pop-up scene without a model stays hidden.
            controller.gameObject.SetActive(false);
            return;
        }

        InitCurrentPopUp(controller);
    }

    private void InitCurrentPopUp(PopUpController controller)
    {
        _currentPopUpController = controller;
        controller.ConfigureCanvasSortOrder(c_popUpSortOrder);
        controller.Init(_currentModel);
    }

    public void SetPopUpSortOrder(bool isError)
    {
        if (_currentPopUpController != null)
        {
            _currentPopUpController.ConfigureCanvasSortOrder(isError ? c_errorPopUpSortOrder : c_popUpSortOrder);
        }
    }

    /// <summary>
    /// Closes only the pop-up on screen: while the current one is still loading there is nothing
    /// to close, so a second close from the pop-up just closed leaves the queued one open.
    /// </summary>
    public void CloseCurrentPopUp()
    {
        if (_currentModel == null || _currentPopUpController == null)
        {
            return;
        }

        PopUpController controller = _currentPopUpController;
        PopUpSceneIndex index = _currentModel.popUpIndex;
        _currentModel = null;
        _currentPopUpController = null;

        if (controller != null)
        {
            PopUpController kept;
            if (_loadedPopUps.TryGetValue(index, out kept) && kept == controller)
            {
                controller.gameObject.SetActive(false);
            }
            else
            {
                Destroy(controller.gameObject);
            }
        }

        if (_queuedPopUps.Count > 0)
        {
            OpenPopUp(_queuedPopUps.Dequeue());
        }
    }

    /// <summary>
    /// The back button's close: a pop-up that can't be closed from the back transition stays, and one
    /// whose forced close asks to stay open (returns true) stays too.
    /// </summary>
    public void CloseCurrentPopUp(bool isBackTransition)
    {
        if (_currentModel == null)
        {
            return;
        }

        if (isBackTransition && _currentPopUpController != null)
        {
            if (!_currentPopUpController.CanCloseFromBackTransition)
            {
                return;
            }
            if (_currentPopUpController.OnForcedClose())
            {
                return;
            }
        }

        CloseCurrentPopUp();
    }
}
