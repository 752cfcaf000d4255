/*
 * Modal scene root for the team battle unlocked screen. Its Configure method needs no arguments
 * and has an empty body.
 */
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Unlocked
{
    public class TbUnlockedRoot : ModalSceneRoot
    {
        
        public void Configure()
        {
        }
    }
}
