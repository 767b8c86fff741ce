using UnityEngine;
using System;
using UnityEngine.UI;
using I2.Loc;

public class PopUpController : MonoBehaviour
{
    [SerializeField]
    private Canvas _mainCanvas;
    [SerializeField]
    protected Text _titleText;
    [SerializeField]
    protected Text _descriptionText;
    [SerializeField]
    protected GameObject[] _buttonObjects;
    [SerializeField]
    protected Text[] _buttonTextLabels;

    protected Action _onAcceptAction;
    protected Action _onDeclineAction;
    protected Action _onPassAction;
    protected Action _onCloseAction;
    protected Action _onForceCloseAction;

    [HideInInspector]
    public PopUpSceneIndex popUpIndex;
    protected bool _canCloseFromBackTransition = true;
    public bool CanCloseFromBackTransition { get { return _canCloseFromBackTransition; } }

    #region UnityBase
    protected virtual void Awake()
    {
        GameLog.Log("Registering popup: " + gameObject.name);
        Singleton<PopUpManager>.Instance.SetPopUpController(this, false);
    }

    public virtual void Init(PopUpModel model)
    {
        popUpIndex = model.popUpIndex;

        _titleText.text = ScriptLocalization.Get(model.titleTextKey);

        // The description is optional, but the title text must be assigned.
        if (_descriptionText != null)
        {
            _descriptionText.text = ScriptLocalization.Get(model.descriptionTextKey);
        }

        // Slots are 0 accept, 1 decline, 2 pass, so both arrays need at least three entries; the
        // accept button is always shown.
        _buttonTextLabels[0].text = ScriptLocalization.Get(model.buttonAcceptTextKey);
        _buttonTextLabels[1].text = ScriptLocalization.Get(model.buttonDeniedTextKey);
        _buttonTextLabels[2].text = ScriptLocalization.Get(model.buttonPassTextKey);

        _onAcceptAction = model.onAcceptAction;

        // Hidden buttons are never reactivated here, and close and force-close actions from an
        // earlier Init are kept when the model gives none.
        if (model.onDeclineAction != null)
        {
            _onDeclineAction = model.onDeclineAction;
        }
        else
        {
            _buttonObjects[1].SetActive(false);
        }

        if (model.onPassAction != null)
        {
            _onPassAction = model.onPassAction;
        }
        else
        {
            _buttonObjects[2].SetActive(false);
        }

        if (model.onCloseAction != null)
        {
            _onCloseAction = model.onCloseAction;
        }

        if (model.onForceCloseAction != null)
        {
            _onForceCloseAction = model.onForceCloseAction;
        }
    }

    public void ConfigureCanvasSortOrder(int sortOrder)
    {
        if (_mainCanvas != null)
        {
            _mainCanvas.sortingOrder = sortOrder;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The close action runs only when there is no accept action; the pop-up closes either way.
    /// </summary>
    public virtual void OnAcceptButton()
    {
        if (_onAcceptAction != null)
        {
            _onAcceptAction();
        }
        else if (_onCloseAction != null)
        {
            _onCloseAction();
        }

        Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
    }

    /// <summary>
    /// Unlike accept, this does not close the pop-up; the action must do so if needed.
    /// </summary>
    public virtual void OnDeclineButton()
    {
        if (_onDeclineAction != null)
        {
            _onDeclineAction();
        }
    }

    /// <summary>
    /// Closing is also left to the action.
    /// </summary>
    public virtual void OnPassButton()
    {
        if (_onPassAction != null)
        {
            _onPassAction();
        }
    }

    /// <summary>
    /// A decline action takes precedence and runs alone, leaving any closing to it; otherwise both
    /// accept and close actions run, unlike the accept button, and the pop-up closes.
    /// </summary>
    public virtual void OnOutsideTap()
    {
        if (_onDeclineAction != null)
        {
            _onDeclineAction();
        }
        else
        {
            if (_onAcceptAction != null)
            {
                _onAcceptAction();
            }

            if (_onCloseAction != null)
            {
                _onCloseAction();
            }

            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        }
    }

    public virtual bool OnForcedClose()
    {
        if (_onForceCloseAction != null)
        {
            _onForceCloseAction();
        }
        // Always false, whatever the action did.
        return false;
    }
    #endregion

    protected virtual void Update()
    {
        
    }

    public virtual void onNotEnoughCurrencyForOffer()
    {

    }
}
