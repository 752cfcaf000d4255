/*
 * Grants coins or gold. Run builds a MissionEoRCall.RewardsDelta carrying only the chosen amount
 * and sends it to the backend. Only if the call succeeds does it apply the same delta to the local
 * player and show the reward popup. ExecuteAsync starts Run on this command and returns the
 * Coroutine so callers can yield on it.
 */
#region Using declarations

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;

#endregion

namespace Alsanor.DiamondDash.Cheats
{
    public class GrandResoucesCommand : BaseAsyncCommand
    {
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IBackend _backend;
        [Inject] private IMainPlayer _mainPlayer;
    
        public Coroutine ExecuteAsync (RewardType type, int amount)
        {
            return StartCoroutine (Run (type, amount));
        }

        public IEnumerator Run (RewardType rewardType, int rewardValue)
        {
            string headerText = L.Format ("income_got");
            string subHeaderText = RewardTypeLocalizer.GetSubheaderText (rewardType, rewardValue);
            MissionEoRCall.RewardsDelta rewardsDelta = new MissionEoRCall.RewardsDelta ();

            // Only Gold and Coins fill a delta field. For any other type both fields stay at their
            // defaults, while the request and the popup still run.
            switch (rewardType)
            {
                case RewardType.Gold:
                    rewardsDelta.GoldDelta = rewardValue;
                    break;
                case RewardType.Coins:
                    rewardsDelta.CoinsDelta = rewardValue;
                    break;
            }

            var grantCall = new MissionEoRCall (rewardsDelta);
            yield return _backend.Request (grantCall, TimeoutBehaviourType.DiscardFromQueue);

            // On a backend error it stops without touching the player or showing anything.
            if (grantCall.IsError)
            {
                yield break;
            }
            // The same delta object that was sent is applied locally, so the local change matches
            // the request.
            _mainPlayer.ExecuteTransaction (new SpinningWheelRewardsTransaction (rewardsDelta));
            yield return _commandFactory.Get<ShowSalesRewardPopupAsyncCommand> ().Run (headerText, subHeaderText, new Dictionary<RewardType, int> { { rewardType, rewardValue } }, true, true);
        }
    }
}
