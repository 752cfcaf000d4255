/*
 * Holds the serialized LineObjectConnector for a laser beam and exposes it read-only.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Effects;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Laser
{
    public class LaserDiamondLaserBeamView : MonoBehaviour
    {
        [SerializeField] private LineObjectConnector _lineObjectConnector;
        
        public LineObjectConnector LineObjectConnector => _lineObjectConnector;

        public void Start()
        {
            // Fails at Start with a MissingReferenceException when the reference was not assigned,
            // instead of later on first use.
            if (_lineObjectConnector == null)
            {
                throw new MissingReferenceException(
                    $"{nameof(LaserDiamondLaserBeamView)} Failure: no line object connector reference defined!");
            }
        }
    }
}
