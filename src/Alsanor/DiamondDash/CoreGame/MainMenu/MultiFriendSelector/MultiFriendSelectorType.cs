/*
 * Tells whether the multi-friend selector is used to send or to ask.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector;

public enum MultiFriendSelectorType
{
    Send,
    Ask
}
