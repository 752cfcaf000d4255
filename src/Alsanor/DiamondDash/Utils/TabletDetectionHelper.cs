/*
 * Treats the device as a tablet when its screen diagonal, in inches and truncated to one decimal,
 * exceeds 7; the result is computed once and cached for the life of the process.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
    public static class TabletDetectionHelper
    {
        private static float TabletScreenDiagonalReferanceValue = 7.0f;

        private static bool? isTablet;

        private static float DeviceDiagonalSizeInInches()
        {
            try
            {
                // Reads the display's separate x and y densities through Android's DisplayMetrics;
                // if any of these calls throws, the warning is logged and Screen.dpi is used for
                // both axes.
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
                currentActivity.Call<AndroidJavaObject>("getWindowManager")
                    .Call<AndroidJavaObject>("getDefaultDisplay")
                    .Call("getMetrics", metrics);

                // Example at 1080x1920 with 400 dpi on both axes: 2.7 and 4.8 inches give a
                // diagonal of about 5.51, truncated to 5.5.
                return TrimToOneDecimal(Mathf.Sqrt(Mathf.Pow(Screen.width  / metrics.Get<float>("xdpi"), 2) + Mathf.Pow(Screen.height / metrics.Get<float>("ydpi"), 2)));
            }
            catch (System.Exception exception)
            {
                WooDebug.LogWarning("[DPI calc exception]", string.Format("Something went wrong with TabletDetectionHelper.GetDPI dpi from unity: {0} \n exception: {1}", Screen.dpi, exception));
            }

            float dpi = Screen.dpi;
            float width = Screen.width/dpi;
            float height = Screen.height/dpi;

            return TrimToOneDecimal(Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2)));
        }

        private static float TrimToOneDecimal(float x)
        {
            // Truncates toward zero rather than rounding, so 7.09 becomes 7.0 and does not count
            // as a tablet.
            return (int) (x*10)/10.0f;
        }

        public static bool IsTablet()
        {
            if (!isTablet.HasValue)
            {
                isTablet = DeviceDiagonalSizeInInches() > TabletScreenDiagonalReferanceValue;
            }

            return isTablet.Value;
        }
    }
}
