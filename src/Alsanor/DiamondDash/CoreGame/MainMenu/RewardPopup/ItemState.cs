/*
 * Holds the placeholder slots of one reward-count layout in RewardPopupRoot.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class ItemState : MonoBehaviour
    {
        public Transform[] items;
    }
}
