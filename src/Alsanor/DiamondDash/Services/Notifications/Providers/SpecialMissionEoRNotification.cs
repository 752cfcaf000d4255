/*
 * Shows the reward earned in a special-mission round once. It reads the pending special-mission
 * statistics and stops when there are none. Otherwise it picks coins or gold and the matching
 * amount from the game mode, builds a singular or plural subtitle key, waits on the reward popup,
 * and then clears the statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class SpecialMissionEoRNotification : AsyncCommand
    {
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IPendingNotifications _pendingNotifications;

        public override IEnumerator Run()
        {
            var specialMissionsEorStatistics = _pendingNotifications.TemporalData.SpecialMissionEndOfRoundStatistics;
            if (specialMissionsEorStatistics == null)
            {
                yield break;
            }

            {
                RewardType rewardType;
                int amount;
                string subtitle;
                // Only the four listed modes are handled; any other mode throws before a popup is
                // shown and before the statistics are cleared.
                switch (specialMissionsEorStatistics.GameConfigurationModel.Mode)
                {
                    case GameMode.GemsAsCoins:
                        rewardType = RewardType.Coins;
                        amount = specialMissionsEorStatistics.SpecialMissionRewardCoins;
                        subtitle = "income_coins";
                        break;

                    case GameMode.GoldDrop:
                    case GameMode.DiamondsAsGold:
                    case GameMode.CollectGoldDust:
                        rewardType = RewardType.Gold;
                        amount = specialMissionsEorStatistics.SpecialMissionRewardGold;
                        subtitle = "income_gold";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Amounts above 1 use the plural key: 1 coin keeps "income_coins", while 5 gold
                // becomes "income_gold_pl".
                subtitle = amount > 1 ? subtitle + "_pl" : subtitle;
                yield return _commandFactory.Get<ShowRewardPopupAsyncCommand>().ExecuteAsync(L.Format("income_earned"), L.Format(subtitle, amount), new Dictionary<RewardType, int> { { rewardType, amount } });
            }
            // Cleared after the popup has finished, so the same reward is not shown again.
            _pendingNotifications.TemporalData.SpecialMissionEndOfRoundStatistics = null;
        }
    }
}
