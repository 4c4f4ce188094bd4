/*
 * Lets static code run coroutines by creating one hidden MonoBehaviour host on first use, kept
 * across scene loads and made again whenever the previous one has been destroyed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on one hidden runner object that survives scene loads.
/// </summary>
public static class CoroutineManager
{
    public class Runner : MonoBehaviour
    {
    }

    static Runner runner;

    static Runner Instance
    {
        get
        {
            // Unity's overloaded null check is also true for a destroyed runner, so a new host is
            // created then.
            if (runner == null)
            {
                var go = new GameObject("CoroutineManager");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            return runner;
        }
    }

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    public static void StopCoroutine(Coroutine coroutine)
    {
        // Stopping never creates a runner, because without one no coroutine can be running.
        if (coroutine != null && runner != null)
        {
            runner.StopCoroutine(coroutine);
        }
    }
}
