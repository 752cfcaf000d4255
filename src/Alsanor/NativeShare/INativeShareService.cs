namespace Alsanor.NativeShare
{
    /// <summary>
    /// image is a file path. The subject defaults to empty.
    /// </summary>
    public interface INativeShareService
    {
        void ShareImage (string message, string image, string url, string subject = "");
        void ShareUrl (string message, string url, string subject = "");
    }
}
