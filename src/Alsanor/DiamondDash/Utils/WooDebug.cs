/*
 * Static logging front end: breadcrumbs and errors are handed to the ErrorService singleton, while
 * Unity console output is added for breadcrumbs and development messages.
 */
using System;
using System.Diagnostics;
using Alsanor.DiamondDash.Services;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Alsanor.DiamondDash.Utils
{
    public class WooDebug
    {
        /// <summary>
        /// Unless USE_ALSANOR_EA is defined, calls to Log are removed at compile time, including
        /// the evaluation of their arguments.
        /// </summary>
        [Conditional("USE_ALSANOR_EA")]
        public static void Log(string message)
        {
            message = PrependTimeStamp(message);
            ErrorService.Instance.AddBreadcrumb(message);
            Debug.Log("[Breadcrumb] " + message);
        }

        private static string PrependTimeStamp(string breadcrumb)
        {
            DateTime date = DateTime.UtcNow;
            // The prefix is UTC hours, minutes and seconds, then the frame count modulo 100, each
            // two digits; at 14:05:09 on frame 1234 the message gets the prefix 14050934 and a
            // space.
            return string.Format("{0:D2}{1:D2}{2:D2}{3:D2} {4}", date.Hour, date.Minute, date.Second, Time.frameCount % 100, breadcrumb);
        }

        public static void LogException(Exception exception, string errorMessage = null)
        {
            ErrorService.Instance.LogError(exception, errorMessage);
        }

        public static void LogError(string message)
        {
            // The one-argument form passes an empty error type.
            LogError(String.Empty, message);
        }

        public static void LogError(string errorType, string errorMessage)
        {
            ErrorService.Instance.LogError(errorType, errorMessage);
        }

        public static void LogWarning(string errorType, string errorMessage = null)
        {
            ErrorService.Instance.LogWarning(errorType, errorMessage);
        }

        /// <summary>
        /// Like Log, removed at compile time along with its arguments unless DEVELOPMENT is
        /// defined.
        /// </summary>
        [Conditional("DEVELOPMENT")]
        public static void DebugLog(string message)
        {
            Debug.Log(message);
        }
    }
}
