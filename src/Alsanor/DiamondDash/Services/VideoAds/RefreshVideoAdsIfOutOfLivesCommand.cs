/*
 * Command whose Execute has no effect.
 */
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.Services.VideoAds
{
	public class RefreshVideoAdsIfOutOfLivesCommand : BaseCommand
	{
        public void Execute()
	    {
			//nothing to do
		}
	}
}
