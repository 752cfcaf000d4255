using UnityEngine;

namespace Alsanor.Utils
{
    /// <summary>
    /// The shared libraries' log: writes to the Unity console.
    /// </summary>
    public static class Log
    {
        public static void DebugFormatted(string format, params object[] args)
        {
            UnityEngine.Debug.Log(string.Format(format, args));
        }

        public static void Warning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }
}
