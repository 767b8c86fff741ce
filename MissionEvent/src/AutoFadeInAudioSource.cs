/*
 * Starts the attached AudioSource silent and raises its volume linearly to _targetVolume over
 * _fadeInDuration seconds, in a coroutine started by PlayFadeIn; Source finds the component on
 * first use.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// An audio source that starts silent and rises to its volume over _fadeInDuration seconds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AutoFadeInAudioSource : MonoBehaviour
{
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private float _fadeInDuration = 1f;
    [SerializeField, Range(0f, 1f)]
    private float _targetVolume = 1f;

    public bool IsPlaying
    {
        get { return Source != null && Source.isPlaying; }
    }

    private AudioSource Source
    {
        get
        {
            if (_audioSource == null)
                _audioSource = GetComponent<AudioSource>();
            return _audioSource;
        }
    }

    public void PlayFadeIn()
    {
        if (Source == null)
        {
            GameLog.LogWarning("AutoFadeInAudioSource " + name + " has no AudioSource");
            return;
        }
        // Ends any earlier fade so two coroutines don't write the volume at once.
        StopAllCoroutines();
        // A duration of zero or less plays at the target volume with no fade, so FadeIn never
        // divides by zero.
        Source.volume = _fadeInDuration > 0f ? 0f : _targetVolume;
        Source.Play();
        if (_fadeInDuration > 0f)
            StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        float elapsed = 0f;
        while (elapsed < _fadeInDuration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame lands exactly on _targetVolume; with 1 s and a
            // target of 0.8, the volume at 0.5 s is 0.4.
            Source.volume = Mathf.Lerp(0f, _targetVolume, elapsed / _fadeInDuration);
        }
    }
}
