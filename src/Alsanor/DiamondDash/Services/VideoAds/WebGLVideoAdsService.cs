using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class WebGLVideoAdsService : IVideoAdsService
    {
        private WebGLVideoAdsProxy proxy;
        
        private VideoAdsService.State _state = VideoAdsService.State.NotInitialized;
        
        private bool _adAvailable = false;
        private bool _watching = false;

        [Inject]
        private IBackend _backend;

        private Signal<VideoAdsService.State> _videoAdsStatusUpdatedSignal = new Signal<VideoAdsService.State>();
        public Signal<VideoAdsService.State> VideoAdsStatusUpdatedSignal
        {
            get { return _videoAdsStatusUpdatedSignal; }
        }

        private Signal _videoAdsInitialisedSignal = new Signal();
        public Signal VideoAdsInitialisedSignal
        {
            get { return _videoAdsInitialisedSignal; }
        }

        #region JS bridge
#if UNITY_WEBGL && !UNITY_EDITOR
        [DllImport("__Internal")]
        private static extern void InitVideoAds(string fbuserid);
        
        [DllImport("__Internal")]
        private static extern void DisplayVideoAd();
#else
        private static void InitVideoAds(string fbuserid)
        {
        }

        private static void DisplayVideoAd()
        {
        }
#endif
        #endregion JS bridge
        
        public VideoAdsService.State GetState()
        {
            return _state;
        }

        private void SetState(VideoAdsService.State newState)
        {
            if (newState != _state)
            {
                Debug.Log($"[ADS] IronSource : SETTING STATE {newState}");
                _state = newState;
                BroadcastState();
            }
        }

        private void BroadcastState()
        {
            _videoAdsStatusUpdatedSignal.Dispatch(_state);
        }

        public void Init(List<string> deviceBlacklist, bool requestInitialAd)
        {
            Debug.Log("[ADS] IronSource : INIT START");
            CoroutineRunner.StartRoutine(InitAsync(requestInitialAd));
        }

        private IEnumerator InitAsync(bool requestInitialAd)
        {
            proxy = WebGLVideoAdsProxy.CreateServiceProxy();
            proxy.Init(this);
            
            SetState(VideoAdsService.State.NotInitialized);
            
            InitVideoAds(_backend.GetUserId());
            
            yield return new WaitForSeconds(3);

            InitDone();
        }

        public void InitDone()
        {
            if (_state == VideoAdsService.State.NotInitialized)
            {
                SetState(VideoAdsService.State.Idle);
            }

            _videoAdsInitialisedSignal.Dispatch();
        }

        public void SetGdprConsent(bool value)
        {
            
        }
        
        public void Refresh(bool shouldNotifyUserOnReward = false)
        {
            SetState(_adAvailable ? VideoAdsService.State.OffersAvailable : VideoAdsService.State.OffersUnavailable);
        }

        public void SetAvailable(bool adAvailable)
        {
            _adAvailable = adAvailable;
            if (!_watching)
            {
                Refresh();
            }
        }

        public void ShowAd()
        {
            _watching = true;
            DisplayVideoAd();
        }
        
        public void OnAdFinished(bool success)
        {
            SetState(success ? VideoAdsService.State.CompletedOffer : VideoAdsService.State.AbortedOffer);
            _watching = false;
        }
    }
}
