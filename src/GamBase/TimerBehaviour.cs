using System;
using UnityEngine;

namespace GamBase
{
    /// <summary>
    /// Calls onTick (with the seconds since the last tick) every interval seconds, or every frame for
    /// an interval of 0; after times ticks (0 = forever) calls onOver and removes itself.
    /// </summary>
    public class TimerBehaviour : MonoBehaviour
    {
        Action<float> onTick;
        int times;
        float interval;
        Action onOver;
        float elapsed;
        int count;

        public static TimerBehaviour AddBehaviour(Action<float> onTick, int times, float interval, Action onOver, GameObject root)
        {
            var timer = root.AddComponent<TimerBehaviour>();
            timer.onTick = onTick;
            timer.times = times;
            timer.interval = interval;
            timer.onOver = onOver;
            return timer;
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed < interval)
            {
                return;
            }
            float passed = elapsed;
            elapsed = 0;
            if (onTick != null)
            {
                onTick(passed);
            }
            count++;
            if (times > 0 && count >= times)
            {
                if (onOver != null)
                {
                    onOver();
                }
                Destroy(this);
            }
        }
    }
}
