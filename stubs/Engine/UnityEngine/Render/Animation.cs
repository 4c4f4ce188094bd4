// Stand-in for Unity's legacy UnityEngine.Animation, AnimationClip, WrapMode, PlayMode and the animator controller assets (engine not available here): playback is timed, nothing is posed.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        public WrapMode wrapMode { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public sealed class Animation : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && (!isActiveAndEnabled || clip == null))
                {
                    m_Playing = false;
                }
                if (m_Playing && !Loops && Time.time - m_StartTime >= clip.length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        bool Loops
        {
            get
            {
                WrapMode mode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
                return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever;
            }
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return false;
            }
            m_Playing = true;
            m_StartTime = Time.time;
            return true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
