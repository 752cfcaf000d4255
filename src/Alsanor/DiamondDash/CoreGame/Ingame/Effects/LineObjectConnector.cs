using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    /// <summary>
    /// Stretches and rotates a sliced sprite every frame to form a line from the origin to the
    /// target.
    /// </summary>
    public class LineObjectConnector : MonoBehaviour
    {
        [SerializeField]GameObject _origin;
        [SerializeField]GameObject _targetObject;
        [SerializeField]float _width;
        [SerializeField]SpriteRenderer _spriteRenderer;

        Vector3 _direction;
        Vector3 _rotation = new Vector3();

        void Start()
        {
            if (_origin == null)
            {
                throw new System.MissingFieldException("Origin", "No object for the origion point defined!");
            }
            
            if (_targetObject == null)
            {
                throw new System.MissingFieldException("TargetObject", "No object for the target point defined!");
            }

            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
                
                if (_spriteRenderer == null)
                {
                    throw new System.MissingFieldException("SpriteRenderer", "No sprite renderer assigned to the connector!");
                }
            }
        }

        void Update()
        {
            if (_targetObject != null && _origin != null)
            {
                _direction = _targetObject.transform.position - _origin.transform.position;
                // Dividing by lossyScale keeps the line width and length in world units even when
                // a parent is scaled.
                Vector3 inverseScale = new Vector3(1f / transform.lossyScale.x, 1f / transform.lossyScale.y, 1f / transform.lossyScale.z);
                _spriteRenderer.size = new Vector2(_width * inverseScale.x, (Vector3.Distance(_targetObject.transform.position, _origin.transform.position)) * inverseScale.y);
                transform.position = _origin.transform.position + _direction * 0.5f;
                
                // Angle in degrees measured from the vertical axis (57.29578 turns radians into
                // degrees); when dy is 0 the line is horizontal, at 90.
                _rotation.z = _direction.y < 0 || _direction.y > 0
                        ? -57.29578f * Mathf.Atan(_direction.x / _direction.y)
                        : 90;
                
                transform.eulerAngles = _rotation;
            }
        }

        public GameObject Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public GameObject TargetObject
        {
            get { return _targetObject; }
            set { _targetObject = value; }
        }

        public Vector3 Direction
        {
            get { return _direction; }
        }
    }
}
