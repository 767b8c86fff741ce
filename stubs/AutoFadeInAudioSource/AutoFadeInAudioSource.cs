// Stand-in for the AutoFadeInAudioSource audio helper: plays the AudioSource beside it, raising its volume from 0 to the set volume over the fade time on the frame loop.
using UnityEngine;

public class AutoFadeInAudioSource : MonoBehaviour
{
    [SerializeField] float _fadeInTime = 1f;
    AudioSource source;
    float targetVolume = 1f, fadeTime;
    bool fading;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        if (source != null) targetVolume = source.volume;
    }

    public bool IsPlaying => source != null && source.isPlaying;

    public void PlayFadeIn()
    {
        if (source == null) return;
        source.volume = 0f;
        source.Play();
        fadeTime = 0f;
        fading = true;
    }

    void Update()
    {
        if (!fading) return;
        fadeTime += Time.deltaTime;
        float t = _fadeInTime > 0f ? Mathf.Clamp01(fadeTime / _fadeInTime) : 1f;
        source.volume = targetVolume * t;
        fading = t < 1f;
    }
}
