// Stand-in for Unity's AudioSource: nothing is heard; a source plays for its clip's length in
// game time (or until stopped when it loops).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] float m_Start, m_End = float.NegativeInfinity;

        public AudioClip clip;
        public bool mute;
        public bool loop;

        public bool isPlaying { get { return clip != null && (loop ? m_End >= m_Start : Time.time < m_End); } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            m_Start = Time.time + delay;
            m_End = m_Start + clip.length;
        }
        public void Stop() { m_Start = 0f; m_End = float.NegativeInfinity; }
    }
}
