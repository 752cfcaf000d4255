/*
 * Data for one spin: the chosen reward, its backend version with any jackpot added, and the
 * jackpot details.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class SpinningWheelSpinResult
	{
		public int RewardIndex;
		public SpinningWheelReward Reward;
		public SpinningWheelReward RewardBE;
		public RewardType RewardType;

		public MissionEoRCall.RewardsDelta JackpotDelta;
		public RewardType JackpotType;
		public int JackpotCount;
	}
}
