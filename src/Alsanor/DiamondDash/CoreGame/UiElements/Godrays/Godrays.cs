/*
 * Spins this object about its forward axis every frame at the configured rate, scaled by frame
 * time so the speed does not depend on frame rate.
 */
using Alsanor.DiamondDash.Foundation;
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
            var delta = DdConfiguration.Menu.GodraysRotationSpeed * Time.deltaTime;
            transform.Rotate(Vector3.forward, delta);
        }
    }
}
