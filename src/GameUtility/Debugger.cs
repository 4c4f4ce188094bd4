/*
 * Logging gated by one global level. Each message is a delegate that is called only when the
 * call's level is at most debugLevel, so a skipped message never builds its string.
 */
using System;
using UnityEngine;

namespace GameUtility
{
    public static class DebugLevel
    {
        public const int Error = 1;
        public const int Debug = 3;
        public const int Verbose = 5;
    }

    public static class AnsyLogType
    {
        public const int NetWork = 4;
    }

    /// <summary>
    /// Level-filtered logging: a message is built and written only when its level is at most debugLevel.
    /// </summary>
    public static class Debugger
    {
        /// <summary>
        /// With the default of 3, Error (1) and Debug (3) calls are written and Verbose (5) calls
        /// are skipped. Raising the value lets more levels through.
        /// </summary>
        public static int debugLevel = DebugLevel.Debug;

        public static void Log(Func<string> message, int level = DebugLevel.Debug)
        {
            if (level <= debugLevel)
            {
                UnityEngine.Debug.Log(message());
            }
        }

        public static void LogWarning(Func<string> message, int level = DebugLevel.Debug)
        {
            if (level <= debugLevel)
            {
                UnityEngine.Debug.LogWarning(message());
            }
        }

        public static void LogError(Func<string> message, int level = DebugLevel.Error)
        {
            if (level <= debugLevel)
            {
                UnityEngine.Debug.LogError(message());
            }
        }
    }
}
