// Stand-in for Unity's ParticleSystem (engine not available here): nothing is drawn; it keeps its settings and
// counts the live particles from its emission history in game time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // One stretch of steady emission, or a burst from Emit (start == end).
        struct Run
        {
            public float start, end, rate;
            public int burst;
        }

        public Color startColor = Color.white;
        public float startSize = 1f;
        public float startSpeed = 5f;
        public float startLifetime = 5f;
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;

        float m_emissionRate = 10f;
        bool m_enableEmission = true;
        int m_state = -1;                    // -1: follows playOnAwake, 0 stopped, 1 playing, 2 paused
        float m_playStart;
        bool m_on;                           // emitting since m_onSince
        float m_onSince;
        Run[] m_runs = new Run[0];           // finished runs; replaced, never changed in place (copies share it)

        public ParticleSystem()
        {
            m_playStart = Time.time;
            UpdateEmission();
        }

        public bool enableEmission
        {
            get { return m_enableEmission; }
            set
            {
                m_enableEmission = value;
                UpdateEmission();
            }
        }

        public float emissionRate
        {
            get { return m_emissionRate; }
            set
            {
                if (m_on && value != m_emissionRate)
                {
                    CloseRun();
                    m_onSince = Time.time;
                }
                m_emissionRate = value;
            }
        }

        public bool isPlaying
        {
            get { return m_state == 1 || (m_state == -1 && playOnAwake); }
        }

        // Particles emitted less than startLifetime ago.
        public int particleCount
        {
            get
            {
                float now = Time.time;
                float from = now - startLifetime;
                float count = 0f;
                foreach (Run run in m_runs)
                    count += Alive(run, from, now);
                if (m_on)
                    count += Alive(new Run { start = m_onSince, end = Mathf.Min(now, EmissionEnd()), rate = m_emissionRate }, from, now);
                return Mathf.CeilToInt(count - 0.0001f);
            }
        }

        public void Emit(int count)
        {
            AddRun(new Run { start = Time.time, end = Time.time, burst = count });
        }

        static float Alive(Run run, float from, float now)
        {
            if (run.burst > 0)
                return run.start > from ? run.burst : 0f;
            return run.rate * Mathf.Max(0f, Mathf.Min(run.end, now) - Mathf.Max(run.start, from));
        }

        // A system that does not loop stops emitting once its duration has passed.
        float EmissionEnd()
        {
            return loop ? float.MaxValue : m_playStart + duration;
        }

        void CloseRun()
        {
            AddRun(new Run { start = m_onSince, end = Mathf.Min(Time.time, EmissionEnd()), rate = m_emissionRate });
        }

        void AddRun(Run run)
        {
            List<Run> runs = new List<Run>();
            foreach (Run r in m_runs)
                if (Mathf.Max(r.start, r.end) > Time.time - startLifetime)
                    runs.Add(r);
            runs.Add(run);
            m_runs = runs.ToArray();
        }

        void UpdateEmission()
        {
            bool on = isPlaying && m_enableEmission;
            if (m_on && !on)
                CloseRun();
            if (on && !m_on)
                m_onSince = Time.time;
            m_on = on;
        }
    }
}
