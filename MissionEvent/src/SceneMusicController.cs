using UnityEngine;

/// <summary>
/// The music of a scene, played through the audio manager.
/// </summary>
public class SceneMusicController : MonoBehaviour
{
    [SerializeField]
    private IntroloopAudio _sceneMusic;

    public void PlayMusic()
    {
        Singleton<AudioManager>.Instance.PlayMusic(_sceneMusic);
    }
}
