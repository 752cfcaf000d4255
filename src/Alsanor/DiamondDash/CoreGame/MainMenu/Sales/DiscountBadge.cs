/*
 * Rotates the object about its forward axis every frame at the configured promotions speed. The
 * speed is scaled by frame time, so the turn rate does not depend on the frame rate.
 */
using Alsanor.DiamondDash.Foundation;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class DiscountBadge : MonoBehaviour
    {
        private void Update()
        {
            float angle = DdConfiguration.Promotions.DiscountBadgeRotationSpeed * Time.deltaTime;
            transform.Rotate(Vector3.forward, angle);
        }
    }
}
