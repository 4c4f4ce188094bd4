// Stand-in for Lean Touch's Lean.Touch.LeanGesture (asset not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public static class LeanGesture
    {
        public static Vector2 GetScreenDelta(List<LeanFinger> fingers)
        {
            if (fingers.Count == 0)
            {
                return Vector2.zero;
            }
            return Average(fingers, false) - Average(fingers, true);
        }

        // Mean finger spread now / last frame, times the wheel's zoom.
        public static float GetPinchScale(List<LeanFinger> fingers, float wheelSensitivity)
        {
            var scale = 1f;
            if (fingers.Count >= 2)
            {
                var distance = Spread(fingers, Average(fingers, false), false);
                var lastDistance = Spread(fingers, Average(fingers, true), true);
                if (lastDistance > 0f)
                {
                    scale = distance / lastDistance;
                }
            }
            var scroll = Input.mouseScrollDelta.y;
            if (wheelSensitivity != 0f && scroll != 0f)
            {
                scale *= (float)Math.Exp(-wheelSensitivity * scroll);
            }
            return scale;
        }

        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity)
        {
            var scale = GetPinchScale(fingers, wheelSensitivity);
            return scale > 0f ? 1f / scale : 1f;
        }

        // Mean change of each finger's angle around the centre.
        public static float GetTwistRadians(List<LeanFinger> fingers)
        {
            if (fingers.Count < 2)
            {
                return 0f;
            }
            var center = Average(fingers, false);
            var lastCenter = Average(fingers, true);
            double total = 0;
            foreach (var finger in fingers)
            {
                var now = finger.ScreenPosition - center;
                var last = finger.LastScreenPosition - lastCenter;
                var delta = Math.Atan2(now.y, now.x) - Math.Atan2(last.y, last.x);
                while (delta > Math.PI)
                {
                    delta -= 2 * Math.PI;
                }
                while (delta < -Math.PI)
                {
                    delta += 2 * Math.PI;
                }
                total += delta;
            }
            return (float)(total / fingers.Count);
        }

        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            return GetTwistRadians(fingers) * (float)(180.0 / Math.PI);
        }

        static Vector2 Average(List<LeanFinger> fingers, bool last)
        {
            float x = 0f, y = 0f;
            foreach (var finger in fingers)
            {
                var p = last ? finger.LastScreenPosition : finger.ScreenPosition;
                x += p.x;
                y += p.y;
            }
            return new Vector2(x / fingers.Count, y / fingers.Count);
        }

        static float Spread(List<LeanFinger> fingers, Vector2 center, bool last)
        {
            float total = 0f;
            foreach (var finger in fingers)
            {
                var p = last ? finger.LastScreenPosition : finger.ScreenPosition;
                total += (p - center).magnitude;
            }
            return total / fingers.Count;
        }
    }
}
