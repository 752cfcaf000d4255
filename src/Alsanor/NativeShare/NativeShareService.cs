using UnityEngine;

namespace Alsanor.NativeShare
{
    /// <summary>
    /// Native share service provides native implementation for sharing either an image or a url on Android and iOS.
    /// Callback mechanism, i.e. knowing when the share activity is finished, isn't implemented.
    /// Currently, the image file format is set to be png.
    /// </summary>
    public class NativeShareService : INativeShareService
    {
        private INativeShareService shareService;

        public NativeShareService()
        {
            shareService = CreateService();
        }

        public void ShareImage (string message, string image, string url, string subject = "")
        {
            shareService.ShareImage(message, image, url, subject);
        }

        public void ShareUrl (string message, string url, string subject = "")
        {
            shareService.ShareUrl(message, url, subject);
        }

        private INativeShareService CreateService()
        {
            #if UNITY_EDITOR
            return new DefaultNativeShareService();
            #endif
            #if UNITY_ANDROID
            return new AndroidNativeShareService();
            #elif UNITY_IOS
            return new iOSNativeShareService();
            #else
            return new DefaultNativeShareService();
            #endif
        }
    }
}
