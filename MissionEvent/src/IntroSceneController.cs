/*
 * Awake starts loading the singleton scene if no InitializationManager exists yet. The logos
 * animation state calls the same method again, and the null check keeps the load from starting
 * once the instance is there. After loading, OnPostLoading sends a profile on thread 0 with the
 * FTUE flag to the intro video, and any other profile to the hospital main view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class IntroSceneController : SceneController
{
    public Animator IntroLogos;


    private void Awake()
    {
        OnLogosAnimationEnd();
    }

    public void OnLogosAnimationEnd()
    {
        if (InitializationManager.Instance == null)
        {
            StartCoroutine(LoadSingletonScene());
        }
    }

    public override IEnumerator InitSequence(SceneModel model)
    {
        // The passed model is not used; a new empty SceneModel is created on the first call only.
        if (!_isInitialized)
        {
            _sceneModel = new SceneModel();
            _isInitialized = true;
        }
        yield break;
    }

    public override IEnumerator OnPostLoading()
    {
        GameLog.Log("Intro scene OnPostLoading!");

        if (CanShowFTUEIntro())
        {
            yield return StartCoroutine(SceneTransitionManager.Instance.LoadSceneAsync(SceneIndexEnum.IntroVideo, new SceneModel() { sceneIndex = SceneIndexEnum.IntroVideo }));
        }
        else
        {
            yield return StartCoroutine(SceneTransitionManager.Instance.LoadSceneAsync(SceneIndexEnum.HospitalMainView, new HospitalMainViewModel()));
        }
    }

    private bool CanShowFTUEIntro()
    {
        return ProfileManager.Instance.LocalProfileData.MainNarrativeThread == 0 && ProfileManager.Instance.LocalProfileData.InitializeFTUE;
    }
}
