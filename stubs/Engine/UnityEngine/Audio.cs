// Stand-in for Unity's UnityEngine.AudioClip and AudioSource (engine not available here): samples kept in memory, playback timed, no sound output.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? samples / (float)frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
            {
                throw new ArgumentException("AudioClip.Create needs positive lengthSamples, channels and frequency");
            }
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.m_Data = new float[lengthSamples * channels];
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = m_Data[(start + i) % m_Data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                m_Data[(start + i) % m_Data.Length] = data[i];
            }
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        bool m_Playing;
        readonly Stopwatch m_Clock = new Stopwatch();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Nothing in this stub reads playOnAwake, so a source never starts by itself; Unity plays
        /// the clip as soon as an enabled source with this flag becomes active.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && (!isActiveAndEnabled || clip == null))
                {
                    m_Playing = false;
                }
                if (m_Playing && !loop && m_Clock.Elapsed.TotalSeconds >= clip.length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Clock.Restart();
        }
    }
}
