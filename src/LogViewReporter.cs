using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the latest log lines the engine reports while enabled.
/// </summary>
public class LogViewReporter : MonoBehaviour
{
    const int MaxLines = 1000;

    public List<string> lines = new List<string>();

    void OnEnable()
    {
        Application.logMessageReceived += OnLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (lines.Count >= MaxLines)
        {
            lines.RemoveAt(0);
        }
        lines.Add(type + ": " + condition);
    }
}
