// Stand-in for the Introloop music player: IntroloopAudio assets and the IntroloopPlayer that plays one with a volume fade on the frame loop; no sound.
using UnityEngine;

public class IntroloopAudio : ScriptableObject
{
}

public class IntroloopPlayer : MonoBehaviour
{
    static IntroloopPlayer instance;
    float fadeLength, fadeTime;

    // Created on first use and kept across scene loads.
    public static IntroloopPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("IntroloopPlayer");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<IntroloopPlayer>();
            }
            return instance;
        }
    }

    public IntroloopAudio CurrentAudio { get; private set; }
    public bool IsPlaying => CurrentAudio != null;
    public float Volume { get; private set; }

    public void PlayFade(IntroloopAudio introloopAudio, float fadeLengthSeconds)
    {
        CurrentAudio = introloopAudio;
        fadeLength = fadeLengthSeconds;
        fadeTime = 0f;
        Volume = fadeLengthSeconds > 0f ? 0f : 1f;
    }

    public void Stop()
    {
        CurrentAudio = null;
        Volume = 0f;
    }

    void Update()
    {
        if (IsPlaying && Volume < 1f)
        {
            fadeTime += Time.deltaTime;
            Volume = Mathf.Clamp01(fadeTime / fadeLength);
        }
    }
}
