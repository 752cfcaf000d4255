/*
 * Fallback share service that only writes the received share arguments to Unity's debug log and
 * opens no platform share UI.
 */
using UnityEngine;

namespace Alsanor.NativeShare
{
    public class DefaultNativeShareService : INativeShareService
    {
        public void ShareImage (string message, string image, string url, string subject = "")
        {
            Debug.LogFormat("Native image share invoked with message: {0}, image: {1}, url: {2}, subject: {3}", message, image, url, subject);
        }

        public void ShareUrl (string message, string url, string subject = "")
        {
            Debug.LogFormat("Native url share invoked with message: {0}, url: {1}, subject: {2}", message, url, subject);
        }
    }
}
