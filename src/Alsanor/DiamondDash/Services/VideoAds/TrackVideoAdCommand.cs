/*
 * Carries the fields of one video ad tracking record, set once through the constructor, and a
 * command that accepts such a record.
 */
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.Services.VideoAds
{
    public class VideoAdTrackingData
    {
        public readonly bool inGameplay;
        public readonly int adTime;
        public readonly string origin;
        public readonly string provider;
        public readonly string userAction;
        public readonly int netLives;

        public VideoAdTrackingData(bool inGameplay, int adTime, string origin, string provider, string userAction,
            int netLives)
        {
            this.inGameplay = inGameplay;
            this.adTime = adTime;
            this.origin = origin;
            this.provider = provider;
            this.userAction = userAction;
            this.netLives = netLives;
        }

    }
    public class TrackVideoAdCommand : BaseCommand
    {
        /// <summary>
        /// Execute ignores the data it is given, so calling it has no effect.
        /// </summary>
        public void Execute(VideoAdTrackingData trackingData)
        {
        }

    }
}
