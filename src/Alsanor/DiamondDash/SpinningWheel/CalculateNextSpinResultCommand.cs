/*
 * Rolls one spinning-wheel spin. It picks a reward index from the wheel configuration, looks up
 * that reward, and decides from the player's jackpot bar whether this spin also wins the jackpot.
 * The returned SpinningWheelSpinResult holds the local reward and a backend reward that includes
 * any jackpot, which GrantSpinResultAsyncCommand then applies.
 */
using JetBrains.Annotations;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.SpinningWheel
{
    public class CalculateNextSpinResultCommand : BaseCommand
    {
        [Inject]
        [UsedImplicitly]
        private CommandFactory _commandFactory;

        [Inject]
        [UsedImplicitly]
        private IMainPlayer _mainPlayer;
        
        [Inject]
        [UsedImplicitly]
        private IRegularEventsModel _regularEvents;

        [Inject]
        [UsedImplicitly]
        private SpinningWheelConfiguration _spinningWheelConfiguration;

        public SpinningWheelSpinResult Execute(WheelType spinningWheelType, int? cheatOverrideResult = null)
        {
            var inventory = _mainPlayer.GetSpinningWheelInventory(spinningWheelType);
            var rewardIndex = _spinningWheelConfiguration.RollRewardIndex(spinningWheelType);
            var reward = _spinningWheelConfiguration.GetRewards(spinningWheelType).WheelRewards[rewardIndex];
            // The stored counter plus one counts this spin: with a threshold of 10, a bar at 9
            // gives 10 and wins the jackpot.
            var jackpotCount = inventory.GetJackpotBarCounter() + 1;
            var jackpotsWon = inventory.GetJackpotsWonCounter();
            // The jackpot amount depends on how many jackpots were already won. Its type is set on
            // the result even when this spin does not win it.
            var jackpot = _spinningWheelConfiguration.GetJackpotDelta(jackpotsWon, spinningWheelType);
            var spinResult = new SpinningWheelSpinResult()
                             {
                                 RewardIndex = rewardIndex,
                                 Reward = reward,
                                 RewardBE = new SpinningWheelReward(reward),
                                 RewardType = reward.GetRewardType(_regularEvents),
                                 JackpotCount = jackpotCount,
                                 JackpotType = SpinningWheelReward.GetRewardType(_regularEvents, jackpot)
                             };
            
            // On a win the jackpot goes into RewardBE's delta, which is sent to the backend. It
            // also goes into JackpotDelta, which the granting command applies locally as a
            // transaction of its own.
            if (ShouldWinJackpot(jackpotCount))
            {
                spinResult.JackpotDelta = jackpot;
                spinResult.RewardBE.RewardsDelta.AddNullables(jackpot);
            }

            return spinResult;
        }

        private static bool ShouldWinJackpot(int jackpotCount)
        {
            return jackpotCount >= DdConfiguration.Menu.SpinningWheel.JackpotSpinsCount;
        }
    }
}
