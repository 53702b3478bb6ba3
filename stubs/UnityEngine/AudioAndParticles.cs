// Stand-ins for Unity's AudioSource/AudioClip (play state, clip and volume; no sound is made) and
// ParticleSystem (a count of particles: emitted at rate x time while playing and emitting, each
// living the start lifetime, so the count falls after Stop).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, whatever length Unity would report for it.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        private bool playing;
        private float playEnd;
        private float oneShotEnd;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        private AudioClip oneShot;

        /// <summary>
        /// Not a Unity API: the one-shot clip still sounding, for a viewer.
        /// </summary>
        public AudioClip lastOneShot { get { return Time.time < oneShotEnd ? oneShot : null; } }

        public bool isPlaying
        {
            get { return (playing && (m_Loop || Time.time < playEnd)) || Time.time < oneShotEnd; }
        }

        public void Play()
        {
            playing = m_Clip != null;
            playEnd = Time.time + (m_Clip != null ? m_Clip.length : 0f);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                oneShot = clip;
                oneShotEnd = Time.time + clip.length;
            }
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private float m_RateOverTime = 10f;
        [SerializeField] private bool m_Emitting = true;
        private readonly List<float> deaths = new List<float>();
        private bool playing;
        private float pending;

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.m_Emitting; }
                set { system.m_Emitting = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return system.m_RateOverTime; }
                set { system.m_RateOverTime = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float startLifetimeMultiplier
            {
                get { return system.m_StartLifetime; }
                set { system.m_StartLifetime = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return playing; } }
        public int particleCount { get { return deaths.Count; } }

        /// <summary>
        /// Starts only this system; Unity's Play also starts child systems by default.
        /// </summary>
        public void Play() { playing = true; }

        /// <summary>
        /// Stops emitting; the particles already out live on until their lifetime ends.
        /// </summary>
        public void Stop() { playing = false; }

        private void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                deaths.Add(Time.time + m_StartLifetime);
            }
        }

        internal void Simulate(float deltaTime)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            deaths.RemoveAll(death => death <= Time.time);
            if (playing && m_Emitting)
            {
                pending += m_RateOverTime * deltaTime;
                int count = (int)pending;
                pending -= count;
                Emit(count);
            }
        }
    }
}
