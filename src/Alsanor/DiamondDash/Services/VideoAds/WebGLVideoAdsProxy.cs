/*
 * Scene object that receives JSON ad callbacks for WebGLVideoAdsService and forwards them as
 * availability and playback results. CreateServiceProxy finds or creates one persistent object
 * under a fixed name, and Init binds the service. The callbacks can forward nothing until Init has
 * run.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class WebGLVideoAdsProxy : MonoBehaviour
    {
        public const string ProxyGameObjectName = "VideoAdsServiceProxy";
        private WebGLVideoAdsService _webglVideoAdsService;

        /// <summary>
        /// Payload with the JSON keys success and available; a missing key leaves its field false.
        /// </summary>
        public class WebGLVideoAdResponse
        {
            [JsonProperty("success")] public bool IsSuccess;
            [JsonProperty("available")] public bool IsAvailable;
        }
        
        /// <summary>
        /// Reuses an existing object with this name; a new one is kept across scene loads by
        /// DontDestroyOnLoad.
        /// </summary>
        public static WebGLVideoAdsProxy CreateServiceProxy()
        {
            var gameObj = GameObject.Find(ProxyGameObjectName);
            if (gameObj == null)
            {
                gameObj = new GameObject(ProxyGameObjectName);
                
                DontDestroyOnLoad(gameObj);
                return gameObj.AddComponent<WebGLVideoAdsProxy>();
            }
            return gameObj.GetComponent<WebGLVideoAdsProxy>();
        }
        
        public void Init(WebGLVideoAdsService webglVideoAdsService)
        {
            _webglVideoAdsService = webglVideoAdsService;
        }

        public void OnRequestCallback(string json)
        {
            var response = JsonConvert.DeserializeObject<WebGLVideoAdResponse>(json);
            Debug.Log($"[ADS] IronSource : OnRequestCallback Available: {response.IsAvailable}");
            _webglVideoAdsService.SetAvailable(response.IsAvailable);
        }
        
        /// <summary>
        /// The finish is reported before availability. OnAdFinished clears the watching flag, so
        /// the Refresh inside SetAvailable then updates the state instead of being skipped.
        /// </summary>
        public void OnShowCallback(string json)
        {
            var response = JsonConvert.DeserializeObject<WebGLVideoAdResponse>(json);
            Debug.Log($"[ADS] IronSource : OnShowCallback Success: {response.IsSuccess}, Available: {response.IsAvailable}");
            _webglVideoAdsService.OnAdFinished(response.IsSuccess);
            _webglVideoAdsService.SetAvailable(response.IsAvailable);
        }
    }
}
