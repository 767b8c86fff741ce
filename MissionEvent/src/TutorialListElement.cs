/*
 * One row of a tutorial list. Initialize keeps the tutorial data and shows its localized title,
 * and a click plays a sound and asks the tutorial manager to display that tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialListElement : MonoBehaviour
{
    TutorialDataData _data;

    [SerializeField]
    Text _tutorialTitleText;

    public void Initialize(TutorialDataData data)
    {
        _data = data;

        _tutorialTitleText.text = I2.Loc.ScriptLocalization.Get(_data.Tutorialtitlekey);
    }

    public void OnTutorialRequest()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);
        Singleton<TutorialManager>.Instance.DisplayTutorial(_data.TUTORIALID);
    }
}
