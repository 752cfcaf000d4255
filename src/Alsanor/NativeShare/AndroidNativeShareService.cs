/*
 * Shares content on Android by building an ACTION_SEND intent through Unity's Java bridge and
 * starting it from the current Unity activity. ShareImage attaches a file URI as a PNG stream with
 * the message as text, and shows a chooser titled with the subject. ShareUrl sends plain text with
 * a subject extra and starts the intent directly, without a chooser.
 */
using UnityEngine;

namespace Alsanor.NativeShare
{
    public class AndroidNativeShareService : INativeShareService
    {
        public void ShareImage (string message, string imagePath, string url, string subject = "")
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);

            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uri);
            // The MIME type is fixed to image/png whatever the file holds.
            intent.Call<AndroidJavaObject>("setType", "image/png");
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // startActivity must be called on an Android activity, and Unity exposes its running
            // one as this static field.
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // Wrapping the intent in a chooser lets the user pick the target app, and the subject
            // becomes the chooser title rather than an intent extra.
            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, subject);
            currentActivity.Call("startActivity", jChooser);
        }

        public void ShareUrl (string message, string url, string subject = "")
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
            intent.Call<AndroidJavaObject>("setType", "text/plain");
            // Here the subject goes into the intent as EXTRA_SUBJECT, unlike ShareImage, where it
            // titles the chooser.
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("startActivity", intent);
        }
    }
}
