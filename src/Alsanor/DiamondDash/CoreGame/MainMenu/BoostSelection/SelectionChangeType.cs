/*
 * Describes a boost selection change: none, select or deselect.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection;

public enum SelectionChangeType
{
    None,
    Select,
    Deselect
}
