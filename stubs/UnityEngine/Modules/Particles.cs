// Stand-in for UnityEngine.ParticleSystem: holds its values and particles; nothing is drawn or moved. Play state and particle lifetimes follow Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        // Like Unity's, the module is a view on its system: copies write through.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = Math.Max(0, value); } }
            public float startLifetimeMultiplier { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public float startSizeMultiplier { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
        }

        float m_Duration = 5f, m_StartLifetime = 5f, m_StartSize = 1f;
        bool m_Loop = true;
        int m_MaxParticles = 1000;
        bool m_Playing, m_Paused;
        float m_PlayStart, m_LastAged;
        readonly List<Particle> m_Particles = new List<Particle>();

        public MainModule main { get { return new MainModule(this); } }

        // Drops particles whose lifetime has run out since the last look.
        void Age()
        {
            float now = Time.time, dt = now - m_LastAged;
            m_LastAged = now;
            if (m_Paused || dt <= 0f) return;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) m_Particles.RemoveAt(i); else m_Particles[i] = p;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Paused && !m_Loop && Time.time - m_PlayStart >= m_Duration) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }
        public int particleCount { get { Age(); return m_Particles.Count; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() { Play(true); }
        /// <summary>
        /// Unlike Unity's, playing emits no particles. The only particles are those passed to
        /// SetParticles, so particleCount stays 0 until SetParticles is called.
        /// </summary>
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Age();
                if (!ps.m_Playing) ps.m_PlayStart = Time.time;
                ps.m_Playing = true; ps.m_Paused = false;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; } }
        public void Clear(bool withChildren = true) { foreach (var ps in Systems(withChildren)) ps.m_Particles.Clear(); }
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.isPlaying || ps.particleCount > 0) return true;
            return false;
        }
        public int GetParticles(Particle[] particles)
        {
            Age();
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            Age();
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < m_MaxParticles; i++)
                if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
        }
    }
}
