// Stand-in for Unity's audio types: AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixer.
// Written from Unity's documented behaviour. No sound is made: a source keeps its settings and plays its clip by
// the clock (unscaled time, at its pitch) for the clip's length, or until stopped when it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank placeholder: no samples, 0 seconds long.
        AudioClip() { }

        /// <summary>Settable here (stand-in only): the clip's length in seconds.</summary>
        [field: SerializeField] public float length { get; set; }

        /// <summary>The data is always there (a placeholder has none to load).</summary>
        public bool LoadAudioData() { return true; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float position;   // seconds into the clip when last synced
        float lastSync;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;

        void Awake() { if (playOnAwake && enabled && clip != null) Play(); }

        // Brings the play position up to the clock; a clip that is not looping ends at its length.
        void Sync()
        {
            float now = Time.unscaledTime;
            if (playing && !AudioListener.pause) position += (now - lastSync) * Mathf.Abs(pitch);
            lastSync = now;
            float len = clip != null ? clip.length : 0f;
            if (!playing) return;
            if (loop) { if (len > 0f) position %= len; }
            else if (position >= len) { playing = false; position = 0f; }
        }

        public bool isPlaying { get { Sync(); return playing; } }

        public void Play()
        {
            if (clip == null) return;
            playing = true; position = 0f; lastSync = Time.unscaledTime;
        }
        public void Stop() { playing = false; position = 0f; }
    }
}

namespace UnityEngine.Audio
{
    // Keeps the values of the parameters that its asset exposes; a name it does not expose is not set (false).
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>Stand-in only: a mixer asset that exposes these parameters (each at 0 until it is set).</summary>
        public AudioMixer(params string[] exposedParameters) { foreach (string name in exposedParameters) exposed[name] = 0f; }

        public bool SetFloat(string name, float value) { if (!exposed.ContainsKey(name)) return false; exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }
}
