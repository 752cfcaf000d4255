/*
 * A serializable pair of a reward image and its count text, so both can be assigned in the
 * inspector as one field.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    [Serializable]
    public class RewardCellElements
    {
        public Image RewardImage;
        public TextMeshProUGUI RewardCountText;
    }
}
