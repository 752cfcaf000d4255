/*
 * Abstract MonoBehaviour base that gives subclasses a readable and writable Text property.
 */
using UnityEngine;

namespace Alsanor.DiamondDash
{
    public abstract class ALocalizableComponent : MonoBehaviour
    {
        public abstract string Text { get; set; }
    }
}
