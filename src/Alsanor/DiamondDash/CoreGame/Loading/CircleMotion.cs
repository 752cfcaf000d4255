/*
 * Moves this object around a small circle about (0, 0, -1) with a trail drawn behind it, and also
 * runs in edit mode.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Loading
{
    [ExecuteInEditMode]
    public class CircleMotion : MonoBehaviour
    {
        public TrailRenderer trailRenderer;

        private Vector3 _centre;
        private float _angle;

        public float RotateSpeed = 5.0f;
        public float Radius = 0.1f;

        private void Start()
        {
            // The trail stays off while the first position is set, so no streak is drawn from the
            // starting point to the circle.
            trailRenderer.enabled = false;
            _centre = new Vector3 ( 0f, 0f, - 1.0f );
            Update ();
            trailRenderer.enabled = true;
        }

        private void Update()
        {
            // Clamping the step to 0.03 s keeps a slow frame from causing a visible jump along the
            // circle.
            _angle += RotateSpeed * Mathf.Min ( Time.deltaTime, 0.03f );
            // Sine on x and cosine on y start at the top and move clockwise. The -1 z is scaled by
            // Radius as well, so z ends at -1 - Radius.
            var offset = new Vector3 ( Mathf.Sin ( _angle ), Mathf.Cos ( _angle ), - 1.0f ) * Radius;
            transform.position = _centre + offset;
        }
    }
}
