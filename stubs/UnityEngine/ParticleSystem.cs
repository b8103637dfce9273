// Stand-in for Unity's UnityEngine.ParticleSystem (with MainModule and MinMaxGradient) and ParticleSystemStopBehavior: play state and start colour, nothing is simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;
        [NonSerialized] bool m_Playing;

        public bool isPlaying => m_Playing;
        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.m_Playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.m_Playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            /// <summary>
            /// Only the single colour is kept. Unity's MinMaxGradient can also hold gradients and
            /// colour pairs, which this setter drops.
            /// </summary>
            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value.color; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
