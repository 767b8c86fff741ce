using System.Collections;
using UnityEngine;

/// <summary>
/// Additive scene opened from the hospital info screen: one element for each tutorial of the data,
/// which shows that tutorial when tapped. The back button closes the scene.
/// </summary>
public class TutorialListSceneController : SceneController
{
    [SerializeField]
    private TutorialListElement _tutorialElementPrefab;
    [SerializeField]
    private Transform _elementsContainer;

    public override IEnumerator InitSequence(SceneModel model)
    {
        if (!_isInitialized)
        {
            _sceneModel = model;
            foreach (TutorialDataData data in Singleton<DataManager>.Instance.TutorialDataMap.Values)
            {
                TutorialListElement element = Instantiate(_tutorialElementPrefab, _elementsContainer);
                element.Initialize(data);
            }
            _isInitialized = true;
        }
        yield break;
    }

    public override void OnBackTransition()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        base.OnBackTransition();
    }
}
