// Stand-in for Lean Touch's Lean.Touch.LeanFinger (asset not available here).
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public int Index;
        public float Age;
        public bool Set;
        public bool LastSet;
        public bool Tap;
        public int TapCount;
        public bool Swipe;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;

        public bool Down
        {
            get { return Set && !LastSet; }
        }

        public bool Up
        {
            get { return !Set && LastSet; }
        }

        public Vector2 ScreenDelta
        {
            get { return ScreenPosition - LastScreenPosition; }
        }

        public Vector2 SwipeScreenDelta
        {
            get { return ScreenPosition - StartScreenPosition; }
        }

        public Ray GetRay(Camera camera)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            if (camera == null)
            {
                Debug.LogError("Failed to find camera. Either tag your camera as MainCamera, or pass one to GetRay.");
                return default(Ray);
            }
            return camera.ScreenPointToRay(new Vector3(ScreenPosition.x, ScreenPosition.y, 0f));
        }
    }
}
