/*
 * Drives the store screen's tab bar, where the toggle at each index is paired with the content
 * view at the same index. Init must run first as a coroutine. Until it finishes, SetStoreTab
 * ignores calls. Selecting a tab activates its content view and hides the others. It also runs
 * that view's Init coroutine behind a loading object, with _waitingForLoadingContent set and every
 * toggle non-interactable. Depending on the model's flags or the event-world state, Init also
 * hides some tabs. The icon lists and vfx attractors are exposed for the content views, which
 * receive this component in their Init call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MissionEvent;
using UnityEngine;
using UnityEngine.UI;

public class StoreContentLogic : MonoBehaviour
{
    /// <summary>
    /// Set in Init and handed to every content view's Init when its tab is loaded.
    /// </summary>
    StoreSceneModel _currentStoreModel;
    private StoreTabsType _currentStoreTab;
    [SerializeField] private GameObject _loadingContentObj;
    [Tooltip("Toogle button list: must be the same order as StoreTabsType definition!")]
    [SerializeField] private List<Toggle> _storeTabsToggleList = new List<Toggle>();
    [SerializeField] private List<StoreScrollViewLogic> _storeTabsContentList = new List<StoreScrollViewLogic>();

    private bool _waitingForLoadingContent = false;
    private StoreController _sceneController;
    public StoreController SceneController { get { return _sceneController; } }

    [Tooltip("Icons for Department logic: PatientGenerator,\tCashGenerator,SecondaryCashGenerator,CashLimiter ")]
    [SerializeField]
    private List<Sprite> _departmentDescriptionIcons;
    public List<Sprite> DepartmentDescriptionIcons { get { return _departmentDescriptionIcons; } }

    [Tooltip("Icons for Consumables logic. Same order as ConsumableItemType enum. If None, then the image is simply not used.")]
    [SerializeField]
    private List<Sprite> _consumableDescriptionIcons;

    public List<Sprite> ConsumableDescriptionIcons { get { return _consumableDescriptionIcons; } }

    [Header("Vfx Attractors: Soft Currency, Hard Currency, Reputation")]
    [SerializeField] private List<VFXManager.UIVfXAttractor> _currencyVfxAttractors;
    public List<VFXManager.UIVfXAttractor> CurrencyVfxAttractors
    {
        get { return _currencyVfxAttractors; }
    }

    private bool _isInitializing = true;
    /// <summary>
    /// Index of the tab last shown. It stays -1 until Init sets it to the initial tab, so
    /// SetStoreTab for that same tab does nothing.
    /// </summary>
    private int _lastTabType = -1;
    public IEnumerator Init(StoreSceneModel model, StoreController controller)
    {
        _currentStoreModel = model;
        _sceneController = controller;

        if (_storeTabsToggleList.Count != _storeTabsContentList.Count)
        {
            GameLog.LogError("Store tabs and content mismatch!!");
        }

        Singleton<InitializationManager>.Instance.HideServerLoadingOverlay();
        _loadingContentObj.SetActive(true);
        // The enum value is used directly as a list index, so storeInitTab must be a valid index
        // in both the toggle and content lists.
        _lastTabType = (int)model.storeInitTab;
        _storeTabsToggleList[_lastTabType].isOn = true;
        yield return StartCoroutine(SetContentAsActive(_lastTabType));


        // Disables all other tabs, except the currencies tab (and the consumables tab when requested).
        if (model.disableOtherTabs || model.disableOtherTabsButConsumables)
        {
            // Only indices 0 to 3 are checked. The initial tab and Currencies always stay visible,
            // and Consumables also stays when disableOtherTabsButConsumables is set. Every other
            // index in that range is hidden.
            for (int i = 0; i < 4; ++i)
            {
                if (i == (int)model.storeInitTab)
                    continue;

                if (i == (int)StoreTabsType.Currencies)
                    continue;

                if (model.disableOtherTabsButConsumables && i == (int)StoreTabsType.Consumables)
                    continue;

                _storeTabsToggleList[i].gameObject.SetActive(false);
            }
        }
        else
        {
            if (Singleton<MissionEventManager>.Instance.IsInEventWorld)
            {
                _storeTabsToggleList[(int)StoreTabsType.Departments].gameObject.SetActive(false);
            }
        }


        // Cleared only after the initial content has loaded and the tabs are hidden, so earlier
        // SetStoreTab calls return early.
        _isInitializing = false;
        yield break;
    }

    /// <summary>
    /// _lastTabType is updated before the isOn check, so a call for a tab whose toggle is off still
    /// records it. Content then loads only when that tab's toggle is on and it differs from the
    /// last one.
    /// </summary>
    public void SetStoreTab(int tabType)
    {
        if (_waitingForLoadingContent || _isInitializing) return;

        if (_lastTabType != tabType)
        {
            _lastTabType = tabType;
            if (_storeTabsToggleList[tabType].isOn)
            {
                Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonAccept_F, false, AudioEventsType.None, false, false);
                StartCoroutine(SetContentAsActive(tabType));


                StoreTabsType type = (StoreTabsType)tabType;

                // Tab types missing from the switch send an empty name to analytics.
                string uiName = string.Empty;

                switch (type)
                {
                    case StoreTabsType.Departments:
                        uiName = "STOR_002";
                        break;
                    case StoreTabsType.Consumables:
                        uiName = "STOR_003";
                        break;
                    case StoreTabsType.Recruitment:
                        uiName = "STOR_004";
                        break;
                    case StoreTabsType.Currencies:
                        uiName = "STOR_005";
                        break;
                }

                Singleton<AnalyticsManager>.Instance.UiElement(uiName);
            }
        }
    }

    /// <summary>
    /// Shows and turns on only the given tab and hides all the others. It doesn't load content or
    /// check the busy flags, unlike SetStoreTab.
    /// </summary>
    public void SetStoreTabFromType(StoreTabsType tabType)
    {
        for (int i = 0; i < _storeTabsToggleList.Count; i++)
        {
            if (i == (int)tabType)
            {
                _storeTabsToggleList[i].isOn = true;
                _storeTabsToggleList[i].gameObject.SetActive(true);
            }
            else
            {
                _storeTabsToggleList[i].gameObject.SetActive(false);
                _storeTabsToggleList[i].isOn = false;
            }

        }
        _sceneController.DeactivateObjectsByMainThread();
    }

    /// <summary>
    /// Toggles are locked for the whole pass, so no switch can start while a content view loads.
    /// Only the matching index waits on its Init; every other content view is just deactivated.
    /// </summary>
    IEnumerator SetContentAsActive(int tabTypeInt)
    {
        ToggleTabs(false);
        for (int i = 0; i < _storeTabsContentList.Count; ++i)
        {
            if (i == tabTypeInt)
            {
                _waitingForLoadingContent = true;
                _loadingContentObj.SetActive(true);
                // Activated before its Init coroutine runs, so the view is live while it loads.
                _storeTabsContentList[i].gameObject.SetActive(true);
                yield return StartCoroutine(_storeTabsContentList[i].Init(_currentStoreModel, this));
                _loadingContentObj.SetActive(false);
                _waitingForLoadingContent = false;
            }
            else
            {
                _storeTabsContentList[i].gameObject.SetActive(false);
            }
        }

        ToggleTabs(true);
    }

    /// <summary>
    /// Sets interactable on every toggle without changing isOn or visibility.
    /// </summary>
    public void ToggleTabs(bool toggle)
    {
        foreach (var tabToggle in _storeTabsToggleList)
        {
            tabToggle.interactable = toggle;
        }
    }
}
