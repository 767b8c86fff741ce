// Stand-in for the engine's audio: clips, sources that keep their play state on the game clock, mixers and snapshots; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public static class AudioSettings
    {
        // The audio clock runs with the game clock here.
        public static double dspTime => Time.time;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        double startAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioClip lastOneShot { get; private set; }

        double Elapsed => (Time.time - startAt) * pitch;

        // Stops by itself once a clip that does not loop has played to its end.
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (!loop && Elapsed >= clip.length) playing = false;
                return playing;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                double e = System.Math.Max(0, Elapsed);
                return (float)(loop && clip.length > 0 ? e % clip.length : e);
            }
            set { startAt = Time.time - value / (pitch == 0 ? 1 : pitch); }
        }

        public void Play() { playing = true; startAt = Time.time; }
        public void PlayScheduled(double time) { playing = true; startAt = time; }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.activeSnapshot = this;
        }
    }

    // Holds the exposed parameters the mixer asset declares; a name it does not expose is refused, as the engine does.
    public class AudioMixer : Object
    {
        public Dictionary<string, float> exposedParameters { get; private set; } = new Dictionary<string, float>();
        public AudioMixerSnapshot activeSnapshot { get; internal set; }

        internal override Object CopyAsset()
        {
            var m = (AudioMixer)base.CopyAsset();
            m.exposedParameters = new Dictionary<string, float>(exposedParameters);
            return m;
        }

        public bool SetFloat(string name, float value)
        {
            if (name == null || !exposedParameters.ContainsKey(name)) return false;
            exposedParameters[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && exposedParameters.TryGetValue(name, out value);
        }
    }
}
