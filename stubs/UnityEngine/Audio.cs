// Stand-in for Unity's AudioSource, AudioClip and AudioListener (engine not available here): no sound is made;
// a source plays for its clip's length on the engine's frame clock.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }

    public class AudioClip : Object
    {
        int m_samples, m_channels, m_frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_samples = lengthSamples;
            clip.m_channels = channels;
            clip.m_frequency = frequency;
            return clip;
        }

        public float length
        {
            get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; }
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>
        /// Nothing here sets s_pause, so Clock never leaves out paused time; in Unity, setting
        /// AudioListener.pause halts every playing source.
        /// </summary>
        static bool s_pause;
        static float s_pauseStart, s_pausedTotal;

        public static float volume = 1f;

        // Audio time: the unscaled frame clock (audio ignores Time.timeScale, as in Unity) less the time paused.
        internal static float Clock
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                return now - s_pausedTotal - (s_pause ? now - s_pauseStart : 0f);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        /// <summary>
        /// AudioSource never reads playOnAwake, so a source plays only after Play is called, unlike
        /// Unity, which starts it when the object becomes active.
        /// </summary>
        public bool playOnAwake = true;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float dopplerLevel = 1f;
        public float spread;

        float m_pitch = 1f;
        bool m_playing, m_paused;
        float m_position, m_since;   // playback position m_position at audio time m_since
        float m_oneShotEnd = float.MinValue;

        float Position()
        {
            if (!m_playing || m_paused)
                return m_position;
            return m_position + (AudioListener.Clock - m_since) * Mathf.Abs(m_pitch);
        }

        public float pitch
        {
            get { return m_pitch; }
            set
            {
                m_position = Position();
                m_since = AudioListener.Clock;
                m_pitch = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_oneShotEnd > AudioListener.Clock)
                    return true;
                if (!m_playing || m_paused || clip == null)
                    return false;
                return loop || Position() < clip.length;
            }
        }

        // Play resumes a paused source, else starts the clip from the beginning.
        public void Play()
        {
            if (!(m_playing && m_paused))
                m_position = 0f;
            m_since = AudioListener.Clock;
            m_playing = true;
            m_paused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || m_pitch == 0f)
                return;
            m_oneShotEnd = Mathf.Max(m_oneShotEnd, AudioListener.Clock + clip.length / Mathf.Abs(m_pitch));
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_position = 0f;
            m_oneShotEnd = float.MinValue;
        }

        public void Pause()
        {
            if (!m_playing || m_paused)
                return;
            m_position = Position();
            m_paused = true;
            m_oneShotEnd = float.MinValue;
        }
    }
}
