/*
 * Sends a GET on a coroutine and retries it. Request builds the first request and starts Send.
 * Send waits for each attempt, then either reports success, gives up once the retries are used, or
 * builds a fresh request for the next try. The callback receives whichever request finished last.
 */
using System;
using System.Collections;
using UnityEngine.Networking;

public static class HttpUtility
{
    /// <summary>
    /// GETs url in a coroutine, retrying up to retryTimes after the first failure, then calls onFail once.
    /// Returns the request of the first try.
    /// </summary>
    public static UnityWebRequest Request(string url, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onFail, int retryTimes, int timeoutSeconds)
    {
        UnityWebRequest first = Create(url, timeoutSeconds);
        CoroutineManager.StartCoroutine(Send(url, first, onSuccess, onFail, retryTimes, timeoutSeconds));
        return first;
    }

    static UnityWebRequest Create(string url, int timeoutSeconds)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.timeout = timeoutSeconds;
        return request;
    }

    static IEnumerator Send(string url, UnityWebRequest first, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onFail, int retryTimes, int timeoutSeconds)
    {
        UnityWebRequest request = first;
        // tried counts the failures so far. With retryTimes 2 there are up to three sends, and
        // onFail runs after the third one fails. A negative retryTimes acts like 0.
        for (int tried = 0; ; tried++)
        {
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                if (onSuccess != null)
                {
                    onSuccess(request);
                }
                yield break;
            }
            if (tried >= retryTimes)
            {
                if (onFail != null)
                {
                    onFail(request);
                }
                yield break;
            }
            GameUtility.Debugger.LogWarning(() => "retry " + request.url + " after " + request.error);
            // The first request was returned to Request's caller, so it is kept here. Each later
            // attempt is disposed once it is replaced.
            if (request != first)
            {
                request.Dispose();
            }
            request = Create(url, timeoutSeconds);
        }
    }
}
