// Stand-in for Unity's legacy UnityEngine.Animation, AnimationClip, WrapMode, PlayMode and the animator controller assets (engine not available here): no clip can be set here, so nothing plays.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1
    }

    public enum PlayMode
    {
        StopAll = 4
    }

    public class AnimationClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public sealed class Animation : Behaviour
    {
        public WrapMode wrapMode { get; set; }

        public bool Play()
        {
            return false;
        }

        public bool Play(PlayMode mode)
        {
            return false;
        }

        public void Stop()
        {
        }
    }
}
