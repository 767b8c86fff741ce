/*
 * Carries the parameters for opening the store scene. The constructor points it at the store scene
 * and defaults the first tab to Departments.
 */
using UnityEngine;
using System;

public class StoreSceneModel : SceneModel
{
    public StoreTabsType storeInitTab;

    public HospitalMainViewController hospitalController;

    public BriefSceneController briefController;

    //Input
    public StoreController storeController;

    //FTUE
    public bool disableOtherTabs;

    public bool disableOtherTabsButConsumables;

    public bool postDisplayHospitalPopup;

    /// <summary>
    /// One-shot callback that StoreController.OnBackTransition runs and then clears.
    /// </summary>
    public Action OnBackTransitionAction = null;

    public StoreSceneModel()
    {
        this.sceneIndex = SceneIndexEnum.StoreScene;
        storeInitTab = StoreTabsType.Departments;
    }
}
