/*
 * Routes a message to the Unity console call that matches its severity.
 */
using UnityEngine;

namespace Alsanor.Utils
{
    public static class UnityLogReceiver
    {
        public static void Log(string message, SeverityId severity)
        {
            switch (severity)
            {
                case SeverityId.Warning:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                case SeverityId.Error:
                    UnityEngine.Debug.LogError(message);
                    break;
                // Every severity other than Warning or Error is written as a plain log message.
                default:
                    UnityEngine.Debug.Log(message);
                    break;
            }
        }
    }
}
