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
    // A position set while stopped is kept and Play starts from it; Stop goes back to 0.
    public sealed class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }
        State m_State;
        float m_Start, m_PausedAt, m_StoppedAt, m_OneShotEnd = float.NegativeInfinity;
        float m_Volume = 1f, m_Pitch = 1f;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public bool bypassReverbZones { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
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
            get { if (m_State == State.Stopped) return m_StoppedAt; float t = Elapsed * Mathf.Abs(pitch); return clip != null && clip.length > 0f && loop ? t % clip.length : t; }
            set { if (m_State == State.Stopped) { m_StoppedAt = value; return; } float now = m_State == State.Paused ? m_PausedAt : Time.time; m_Start = now - value / (pitch != 0f ? Mathf.Abs(pitch) : 1f); }
        }
        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        public void Play() { float at = m_StoppedAt; m_State = State.Playing; m_StoppedAt = 0f; time = at; }
        public void PlayDelayed(float delay) { m_State = State.Playing; m_Start = Time.time + delay; }
        public void Stop() { m_State = State.Stopped; m_StoppedAt = 0f; m_OneShotEnd = float.NegativeInfinity; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        // A one-shot plays beside the source's own clip; one with no length is over at once.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
    }

    public sealed class AudioListener : Behaviour { }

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

        public AudioMixer() : this("AudioMixer") { }
        public AudioMixer(string name) { this.name = name; }

        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        // Exposed parameters keep the value set; one never set reads as not found.
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public AudioMixerGroup(AudioMixer mixer, string name) { this.name = name; audioMixer = mixer; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
    }
}
