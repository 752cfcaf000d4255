/*
 * Sends the coins and gold earned from a special mission at the end of a round to the backend as a
 * delta. Successful is cleared first and set again only when the call returns without error, so
 * callers read it after the coroutine completes.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.Commands
{
    public class MissionEorUpdateCommand : BaseAsyncCommand
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend    _backend;
        public bool Successful;

        public IEnumerator Run(IngameStatisticsModel statisticsModel)
        {
            Successful = false;
            
            // Only the coin and gold mission rewards from the round statistics are sent. Other
            // statistics are not part of this call.
            var rewardsDelta = new MissionEoRCall.RewardsDelta
            {
                CoinsDelta = statisticsModel.SpecialMissionRewardCoins,
                GoldDelta = statisticsModel.SpecialMissionRewardGold                
            };
            var eorCall = new MissionEoRCall(rewardsDelta);
                
            yield return _backend.Request(eorCall);

            if (eorCall.IsError)
            {
                yield break;
            }

            Successful = true;
        }
    }
}
