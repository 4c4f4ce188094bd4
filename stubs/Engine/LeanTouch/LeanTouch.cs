// Stand-in for Lean Touch's Lean.Touch.LeanTouch (asset not available here): turns the mouse of the Input stand-in into one finger.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        const int MouseFingerIndex = -1;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        static List<LeanFinger> InactiveFingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;
        public static event Action<LeanFinger> OnFingerSwipe;
        public static event Action<List<LeanFinger>> OnGesture;

        // Longest press (s) that is a tap, and longest gap between taps of one TapCount.
        public float TapThreshold = 0.2f;
        // Pixels a tap may move; a quick press moving further is a swipe.
        public float SwipeThreshold = 50f;

        // Callers pass (true, 0, null): no GUI is hit-tested here, and no count or selectable is required.
        public static List<LeanFinger> GetFingers(bool ignoreGuiFingers, int requiredFingerCount, LeanSelectable requiredSelectable)
        {
            // All three arguments are ignored and every current finger is copied. LeanTouch's own
            // version drops fingers that started over GUI and returns an empty list when
            // requiredFingerCount is not met.
            return new List<LeanFinger>(Fingers);
        }

        void Update()
        {
            var deltaTime = Time.deltaTime;
            for (int i = Fingers.Count - 1; i >= 0; i--)
            {
                var finger = Fingers[i];
                if (!finger.Set)
                {
                    Fingers.RemoveAt(i);
                    finger.Age = 0f;
                    InactiveFingers.Add(finger);
                }
            }
            foreach (var finger in InactiveFingers)
            {
                finger.Age += deltaTime;
            }
            foreach (var finger in Fingers)
            {
                finger.LastSet = finger.Set;
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.Tap = false;
                finger.Swipe = false;
                finger.Age += deltaTime;
            }

            var mouse = Fingers.Find(f => f.Index == MouseFingerIndex);
            // Only mouse button 0 becomes a finger: Input.touches is not read, and there is no
            // simulated second finger from a held key as LeanTouch has. With one finger,
            // GetTwistRadians gives 0 and GetPinchScale changes only with the wheel.
            if (Input.GetMouseButton(0))
            {
                var position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                if (mouse == null)
                {
                    mouse = AddFinger(MouseFingerIndex, position);
                }
                mouse.Set = true;
                mouse.ScreenPosition = position;
            }
            else if (mouse != null)
            {
                mouse.Set = false;
            }

            foreach (var finger in Fingers)
            {
                if (finger.Up)
                {
                    if (finger.Age <= TapThreshold && finger.SwipeScreenDelta.magnitude < SwipeThreshold)
                    {
                        finger.Tap = true;
                        finger.TapCount += 1;
                    }
                    else
                    {
                        finger.TapCount = 0;
                        finger.Swipe = finger.Age <= TapThreshold;
                    }
                }
            }

            foreach (var finger in Fingers.ToArray())
            {
                if (finger.Down && OnFingerDown != null)
                {
                    OnFingerDown(finger);
                }
                if (finger.Set && OnFingerSet != null)
                {
                    OnFingerSet(finger);
                }
                if (finger.Up && OnFingerUp != null)
                {
                    OnFingerUp(finger);
                }
                if (finger.Tap && OnFingerTap != null)
                {
                    OnFingerTap(finger);
                }
                if (finger.Swipe && OnFingerSwipe != null)
                {
                    OnFingerSwipe(finger);
                }
            }
            if (Fingers.Count > 0 && OnGesture != null)
            {
                OnGesture(GetFingers(true, 0, null));
            }
        }

        LeanFinger AddFinger(int index, Vector2 position)
        {
            var finger = InactiveFingers.Find(f => f.Index == index);
            if (finger != null)
            {
                InactiveFingers.Remove(finger);
                if (finger.Age > TapThreshold)
                {
                    finger.TapCount = 0;
                }
            }
            else
            {
                finger = new LeanFinger { Index = index };
            }
            finger.Age = 0f;
            finger.LastSet = false;
            finger.Tap = false;
            finger.Swipe = false;
            finger.StartScreenPosition = position;
            finger.LastScreenPosition = position;
            finger.ScreenPosition = position;
            Fingers.Add(finger);
            return finger;
        }
    }

    public class LeanSelectable : MonoBehaviour
    {
    }
}
