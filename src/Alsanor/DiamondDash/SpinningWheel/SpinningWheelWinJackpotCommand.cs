using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.SpinningWheel
{
    /// <summary>
    /// Sends to the backend and update all rewards of a spinning that has been won. 
    /// </summary>
    public class SpinningWheelWinJackpotCommand : BaseCommand
    {
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private IRegularEventsModel _regularEvents;
        [Inject]
        private SpinningWheelConfiguration _spinningWheelConfiguration;
        [Inject]
        private IMissionsManager _missionsManager;
        
        /// <summary>
        /// Successful is true if the command was finished without any timeout and rewards were syncronized with
        /// the backend. 
        /// </summary>
        /// <value><c>true</c> if successful; otherwise, <c>false</c>.</value>
        public bool Successful { get; private set; }
        
        /// <summary>
        /// Sends the spinning wheel with the given rewards in order to track them using the <code>GrantRewards</code> command.
        /// </summary>
        /// <param name="jackpotRewardsDelta">the delta rewards with the gained items</param>
        /// <param name="wheelType">the wheel type being played.</param>
        /// <param name="timeoutBehaviourType">the behaviour to perform when a timeout is reached</param>
        public IEnumerator Run(MissionEoRCall.RewardsDelta jackpotRewardsDelta, WheelType wheelType, TimeoutBehaviourType timeoutBehaviourType)
        {
            var grantRewardCommand = _commandFactory.Get<GrantSpinningWheelRewardsAsyncCommand>();
            
            // Mission progress and the local transaction are applied only after the grant
            // succeeds. On failure nothing local changes and Successful stays false.
            yield return grantRewardCommand.Run(jackpotRewardsDelta, jackpotRewardsDelta, wheelType, timeoutBehaviourType);
            if(grantRewardCommand.Successful)
            {
                // Any wheel type other than DiamondWheel counts as a gold wheel spin.
                MissionType missionType = (wheelType == WheelType.DiamondWheel) ? MissionType.MissionSpinWheelDiamond : MissionType.MissionSpinWheelWood;
                _missionsManager.ProgressTracker.TrackProgress(missionType, 1);
                // Saves right after tracking so the one-spin progress is stored together with the
                // granted rewards.
                _missionsManager.SaveIfDirty();
                
                _mainPlayer.ExecuteTransaction(new SpinningWheelWinJackpotTransaction(wheelType));
                Successful = true;
            }
        }
    }
}
