/*
 * Shares on iOS by filling a config struct with the share values and passing it by reference to a
 * native function linked into the app. ShareUrl leaves the Image field unset.
 */
using System.Runtime.InteropServices;

namespace Alsanor.NativeShare
{
    public class iOSNativeShareService : INativeShareService
    {
        /// <summary>
        /// The struct is marshalled to native code, so its field order must match the layout the
        /// native side expects.
        /// </summary>
        internal struct WGNativeSharingConfig {
            public string Message;
            public string Url;
            public string Image;
            public string Subject;
        }

        /// <summary>
        /// "__Internal" resolves the function from code statically linked into the app binary
        /// rather than from a separate library.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void WGNativeShareInvoke(ref WGNativeSharingConfig config);

        public void ShareImage (string message, string imagePath, string url, string subject = "")
        {
            WGNativeSharingConfig config = new WGNativeSharingConfig();
            config.Message = message;
            config.Url = url;
            config.Image = imagePath;
            config.Subject = subject;

            WGNativeShareInvoke(ref config);
        }

        public void ShareUrl (string message, string url, string subject = "")
        {
            WGNativeSharingConfig config = new WGNativeSharingConfig();
            config.Message = message;
            config.Url = url;
            config.Subject = subject;

            WGNativeShareInvoke(ref config);
        }
    }
}
