using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales
{
    public class DiscountBadge : MonoBehaviour
    {
        private void Update()
        {
            // Spins 15 degrees per second, scaled by frame time.
            float angle = -15f * Time.deltaTime;
            transform.Rotate(Vector3.forward, angle);
        }
    }
}
