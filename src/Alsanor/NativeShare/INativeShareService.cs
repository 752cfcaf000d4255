/*
 * Contract for sharing a message with an image or a URL.
 */
namespace Alsanor.NativeShare
{
    public interface INativeShareService
    {
        void ShareImage (string message, string image, string url, string subject = "");
        void ShareUrl (string message, string url, string subject = "");
    }
}
