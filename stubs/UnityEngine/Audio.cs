// Stand-in for Unity's audio (UnityEngine): no sound is made; a sound that starts is printed with
// its clip's name, and a source plays for its clip's length of game time, or until stopped while
// it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>The play state of one sound over game time, shared with the device stand-in's MediaPlayer.</summary>
    public class Playback
    {
        float m_length;
        float m_startTime;
        float m_pausedAt = -1f;
        bool m_playing;
        bool m_loop;

        public bool loop
        {
            get { return m_loop; }
            set
            {
                // Turning looping off lets the pass under way play to its end.
                if (m_loop && !value && m_playing && m_length > 0f)
                    m_startTime = Now - Elapsed % m_length;
                m_loop = value;
            }
        }

        float Now { get { return m_pausedAt >= 0f ? m_pausedAt : Time.time; } }
        float Elapsed { get { return Now - m_startTime; } }

        public void Start(float length)
        {
            m_length = length;
            if (m_pausedAt >= 0f && m_playing)
                m_startTime += Time.time - m_pausedAt;
            else
                m_startTime = Time.time;
            m_pausedAt = -1f;
            m_playing = true;
        }

        public void Pause()
        {
            if (IsPlaying)
                m_pausedAt = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_pausedAt = -1f;
        }

        public bool IsPlaying
        {
            get { return m_playing && m_pausedAt < 0f && (m_loop || Elapsed < m_length); }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        Playback m_playback = new Playback();

        public bool loop { get { return m_playback.loop; } set { m_playback.loop = value; } }
        public bool isPlaying { get { return m_playback.IsPlaying; } }

        public void Play()
        {
            Engine.Print("Sound: " + (clip == null ? "(none)" : clip.name));
            m_playback.Stop();
            m_playback.Start(clip == null ? 0f : clip.length);
        }

        public void Pause() { m_playback.Pause(); }
        public void Stop() { m_playback.Stop(); }

        public void PlayOneShot(AudioClip oneShot)
        {
            Engine.Print("Sound: " + (oneShot == null ? "(none)" : oneShot.name));
        }

        internal override void OnCloned()
        {
            bool wasLooping = loop;
            m_playback = new Playback();
            m_playback.loop = wasLooping;
        }
    }
}
