using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.UiElements.Godrays
{
    public class Godrays : MonoBehaviour
    { 
        public Godrays()
        {
        }
        
        void Update ()
        {
            // Turns 15 degrees per second clockwise, independent of frame rate.
            var delta = -15f * Time.deltaTime;
            transform.Rotate(Vector3.forward, delta);
        }
    }
}
