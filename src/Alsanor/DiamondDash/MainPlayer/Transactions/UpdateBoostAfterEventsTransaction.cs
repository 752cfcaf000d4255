/*
 * Sets boost counts from an event reward dictionary keyed by short names. Each value replaces the
 * current count rather than adding to it.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateBoostAfterEventsTransaction : MainPlayerModelTransaction
    {
        private readonly Dictionary<string, int> _rewards;

        public UpdateBoostAfterEventsTransaction(Dictionary<string, int> rewards)
        {
            _rewards = rewards;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            // Keys are matched exactly and case-sensitively. Unknown keys are ignored, and boosts
            // missing from the dictionary keep their counts. For example, {"bomb":3,"gems":5} sets
            // the mystic bomb count to 3 and skips "gems".
            foreach (KeyValuePair<string, int> reward in _rewards)
            {
                switch (reward.Key)
                {
                    case "bomb":
                        mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).Set(reward.Value);
                        break;
                    case "time":
                        mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).Set(reward.Value);
                        break;
                    case "color":
                        mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).Set(reward.Value);
                        break;
                    case "hole":
                        mainPlayer.GetBoostData(BoostType.BaseType.BlackHole).Set(reward.Value);
                        break;
                    case "sort":
                        mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).Set(reward.Value);
                        break;
                }
            }
        }
    }
}
