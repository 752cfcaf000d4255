/*
 * Decides whether a reported exception is whitelisted, using a JSON config read from the Resources
 * text asset Settings/ErrorWhitelist. Each call loads and deserializes the asset again. It then
 * tests the exact error class, the exact error message and stack-trace substrings, in that order,
 * stopping at the first hit. A config that deserializes to null whitelists nothing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Services
{
    /// <summary>
    /// Shape of the whitelist JSON. Each list starts empty, so a key missing from the JSON makes
    /// its check return false.
    /// </summary>
    [System.Serializable]
    public class ErrorWhitelistConfig
    {
        public List<string> allowedErrorClasses = new List<string>();
        public List<string> allowedErrorMessages = new List<string>();
        public List<string> allowedSubstringsInStacktrace = new List<string>();
    }
    
    public static class ErrorWhitelistHelper
    {
        public static bool IsErrorWhitelisted(SBParsedException exception)
        {
            bool isWhitelisted = false;
            // Nothing is cached: the asset is loaded and parsed again for every exception checked.
            TextAsset errorWhitelistJson = Resources.Load<TextAsset>("Settings/ErrorWhitelist");
            ErrorWhitelistConfig errorWhitelist = JsonConvert.DeserializeObject<ErrorWhitelistConfig>(errorWhitelistJson.text);

            if (errorWhitelist != null)
            {
                isWhitelisted = IsErrorWhitelistedInternal(exception, errorWhitelist);
            }

            return isWhitelisted;
        }

        private static bool IsErrorWhitelistedInternal(SBParsedException exception, ErrorWhitelistConfig whitelistConfig)
        {
            // Short-circuits, so a later list is scanned only when the earlier ones found no
            // match.
            return IsAllowedErrorClass(exception.errorClass, whitelistConfig) 
                   || IsAllowedErrorMessage(exception.errorMessage, whitelistConfig)
                   || IsAllowedStackTrace(exception.stackTrace, whitelistConfig);
        }

        private static bool IsAllowedErrorClass(string errorClass, ErrorWhitelistConfig whitelistConfig)
        {
            foreach (string allowedErrorClass in whitelistConfig.allowedErrorClasses)
            {
                // Exact, case-sensitive string comparison; the message check below works the same
                // way.
                if (errorClass == allowedErrorClass)
                {
                    return true;
                }
            }

            return false;
        }
        
        private static bool IsAllowedErrorMessage(string errorMessage, ErrorWhitelistConfig whitelistConfig)
        {
            foreach (string allowedErrorMessage in whitelistConfig.allowedErrorMessages)
            {
                if (errorMessage == allowedErrorMessage)
                {
                    return true;
                }
            }

            return false;
        }
        
        private static bool IsAllowedStackTrace(string stackTrace, ErrorWhitelistConfig whitelistConfig)
        {
            foreach (string allowedSubstring in whitelistConfig.allowedSubstringsInStacktrace)
            {
                // Substring match: an entry matches when it appears anywhere in the stack trace.
                if (stackTrace.Contains(allowedSubstring))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
