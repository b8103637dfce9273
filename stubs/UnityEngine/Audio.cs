// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and UnityEngine.Audio.AudioMixer: silent, but a played clip takes its length in unscaled time.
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
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Start;

        public AudioClip clip { get => m_Clip; set { m_Clip = value; m_Playing = false; } }

        // Playback position of `clip`; once the clip has run its length it stops and reads 0.
        public float time
        {
            get
            {
                float t = Time.unscaledTime - m_Start;
                if (m_Playing && m_Clip && t < m_Clip.length) return t;
                m_Playing = false;
                return 0f;
            }
        }

        public void Play()
        {
            m_Playing = m_Clip;
            m_Start = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip) { } // silent; does not touch `clip` or `time`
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
