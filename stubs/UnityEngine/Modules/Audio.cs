// Stand-in for UnityEngine's audio module (AudioSource, AudioClip, AudioListener, AudioSettings, AudioMixer and its groups and snapshots): values are held, no sound is made; playback state follows Time.time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Invalid AudioClip parameters");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    // A clip plays from Play until Stop, or until its length has passed in Time.time when it does not loop; with no clip (none are loaded here) it plays until stopped.
    public sealed class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }
        State m_State;
        float m_Start, m_PausedAt, m_OneShotEnd = float.NegativeInfinity;
        float m_Volume = 1f, m_Pitch = 1f;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public bool bypassReverbZones { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        float Elapsed { get { return (m_State == State.Paused ? m_PausedAt : Time.time) - m_Start; } }
        float Length { get { return clip != null && clip.length > 0f && pitch != 0f ? clip.length / Mathf.Abs(pitch) : float.PositiveInfinity; } }
        public bool isPlaying
        {
            get
            {
                if (m_State == State.Playing && !loop && Time.time - m_Start >= Length) m_State = State.Stopped;
                return m_State == State.Playing || Time.time < m_OneShotEnd;
            }
        }
        public float time
        {
            get { if (m_State == State.Stopped) return 0f; float t = Elapsed * Mathf.Abs(pitch); return clip != null && clip.length > 0f && loop ? t % clip.length : t; }
            set { float now = m_State == State.Paused ? m_PausedAt : Time.time; m_Start = now - value / (pitch != 0f ? Mathf.Abs(pitch) : 1f); }
        }
        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        public void Play() { m_State = State.Playing; m_Start = Time.time; }
        public void PlayDelayed(float delay) { m_State = State.Playing; m_Start = Time.time + delay; }
        public void Stop() { m_State = State.Stopped; m_OneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (m_State == State.Playing) { m_PausedAt = Time.time; m_State = State.Paused; } }
        public void UnPause() { if (m_State == State.Paused) { m_Start += Time.time - m_PausedAt; m_State = State.Playing; } }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        // A one-shot plays beside the source's own clip; one with no length is over at once.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip; source.volume = volume; source.spatialBlend = 1f;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        // The audio clock follows the stand-in's real-time clock.
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer() : this("AudioMixer") { }
        public AudioMixer(string name) { this.name = name; new AudioMixerGroup(this, "Master"); }

        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        // Exposed parameters keep the value set; one never set reads as not found.
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot s = m_Snapshots.Find(x => x.name == name);
            if (s == null) { s = new AudioMixerSnapshot(this, name); m_Snapshots.Add(s); }
            return s;
        }
        // Groups whose path (here their name) contains subPath; "Master" names the root.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (string.IsNullOrEmpty(subPath)) return m_Groups.ToArray();
            return m_Groups.FindAll(g => g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
        // The snapshot with the largest weight becomes the current one.
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = -1;
            for (int i = 0; i < snapshots.Length && i < weights.Length; i++) if (best < 0 || weights[i] > weights[best]) best = i;
            if (best >= 0) currentSnapshot = snapshots[best];
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            this.name = name; audioMixer = mixer;
            if (mixer != null) mixer.m_Groups.Add(this);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public AudioMixerSnapshot(AudioMixer mixer, string name) { this.name = name; audioMixer = mixer; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
    }
}
