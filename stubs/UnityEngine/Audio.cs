// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and UnityEngine.Audio.AudioMixer: silent, but clips take their length in unscaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_length;
        public float length => m_length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Start, m_OneShotEnd;

        public AudioClip clip { get => m_Clip; set { m_Clip = value; m_Playing = false; } }

        // Playback position of `clip`; at the end of a clip that does not loop it stops and reads 0.
        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = Time.unscaledTime - m_Start, len = m_Clip ? m_Clip.length : 0f;
                if (t < len) return t;
                if (loop && len > 0f) return t % len;
                m_Playing = false;
                return 0f;
            }
            set => m_Start = Time.unscaledTime - value;
        }

        public bool isPlaying => time > 0f || m_Playing || Time.unscaledTime < m_OneShotEnd;

        public void Play()
        {
            m_Playing = m_Clip;
            m_Start = Time.unscaledTime;
        }

        public void Stop() => m_Playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip) m_OneShotEnd = Math.Max(m_OneShotEnd, Time.unscaledTime + clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
    }
}
