/*
 * Identifies the home screen buttons; Home is 0 and therefore the default value.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu;

public enum NewHomeButtonType
{
    Home,
    Inbox,
    Wheel,
    Missions,
    Settings
}
