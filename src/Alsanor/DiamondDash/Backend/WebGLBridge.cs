using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Backend
{
    public static class WebGLBridge
    {
        static WebGLSessionData sessionData;

#if UNITY_WEBGL && !UNITY_EDITOR
        [DllImport("__Internal")]
        static extern string GetBackendURLDLL();

        [DllImport("__Internal")]
        static extern string GetFacebookAppIdDLL();

        [DllImport("__Internal")]
        static extern string GetLangDLL();

        [DllImport("__Internal")]
        static extern void InitFacebookSDKDLL();

        [DllImport("__Internal")]
        static extern bool isFacebookJavascriptLoaded();

        [DllImport("__Internal")]
        static extern void UpdateProgressBarDLL(float progress);

        [DllImport("__Internal")]
        static extern void HideProgressDLL();

        [DllImport("__Internal")]
        static extern string GetExtraTrackingParamsDLL();

        [DllImport("__Internal")]
        static extern string GetSessionDataStringDLL();
#endif

        public static string GetBackendUrl()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
			return GetBackendURLDLL ();
#else
            return "http://backend.example";
#endif
        }
        
        public static string GetFacebookAppId()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
			return GetFacebookAppIdDLL();
#else
            return "YOUR_FACEBOOK_APP_ID";
#endif
        }

        public static string GetEnvironmentString()
        {
            return "production";
        }

        public static string GetLang()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            return GetLangDLL();
#else
            return "de";
#endif
        }

        public static void InitFacebookSDK()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            InitFacebookSDKDLL();
#else

#endif
        }

        public static bool IsFacebookJavascriptLoaded()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            return isFacebookJavascriptLoaded();
#else
			return true;
#endif
        }

        public static void ProgressSet(float progress)
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            UpdateProgressBarDLL(progress);
#else

#endif
        }
        
        public static void ProgressHide()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            HideProgressDLL();
#else

#endif
        }

        public static string GetExtraTrackingParams()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            return GetExtraTrackingParamsDLL();
#else
            return "{\"session\" : \"dev\" }";
#endif
        }

        public static string GetSessionDataString()
        {
#if UNITY_WEBGL && !UNITY_EDITOR
            return GetSessionDataStringDLL();
#else
            return "{}";
#endif
        }

        public static WebGLSessionData GetSessionData()
        {
            var sessionDataJson = GetSessionDataString();

            sessionData = sessionData ?? JsonConvert.DeserializeObject<WebGLSessionData>(sessionDataJson);
            return sessionData;
        }
    }

    public class WebGLSessionData
    {
        public string user_id;
        public string access_token;
    }
}
