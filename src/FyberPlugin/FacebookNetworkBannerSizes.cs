/*
 * Declares fixed banner size presets, each pairing the ad network name held in NETWORK_NAME with a
 * width and height.
 */
namespace FyberPlugin
{
    public class FacebookNetworkBannerSizes
    {
        private const string NETWORK_NAME = "FacebookAudienceNetwork";

        public static readonly NetworkBannerSize BANNER_50 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(-1, 50));
        public static readonly NetworkBannerSize BANNER_90 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(-1, 90));
        public static readonly NetworkBannerSize RECTANGLE_HEIGHT_250 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(300, 250));
    }
}
