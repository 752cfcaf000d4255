/*
 * Shows a boost entry that the player's level has not unlocked yet, replacing the title with an
 * unlock-level message.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntryLockedState : BoostEntryState
    {
        public override void Configure()
        {
            base.Configure();
            _titleTxt.text = L.Format("unlock_at_level_boost",
                BoostConfiguration.GetRequiredLevel(SelectionRoot.GameFeatures));
        }
    }
}
