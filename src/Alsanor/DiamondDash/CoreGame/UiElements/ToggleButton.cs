/*
 * Toggle that also exposes the text of a TextMeshPro label. Start throws if no label is assigned.
 * The Text property reads and writes the label, returning an empty string and ignoring writes
 * while none is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    public class ToggleButton : Toggle
    {
        [SerializeField]
        [Tooltip("Text component of the button")]
        private TMPro.TextMeshProUGUI _buttonTxt;

        /// <summary>
        /// Hides Toggle's Start with new rather than overriding it. It runs the base Start first,
        /// then throws, so a missing label shows up as soon as the object starts.
        /// </summary>
        new public void Start ()
        {
            base.Start ();
            if (_buttonTxt == null)
            {
                throw new MissingReferenceException ("Button text property is empty. Please drag a TextMeshPro component to the " + this.GetType () + " component.");
            }
        }

        public string Text
        {
            get
            {
                if (_buttonTxt != null)
                {
                    return _buttonTxt.text;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                if (_buttonTxt != null)
                {
                    _buttonTxt.text = value;
                }
            }
        }
    }
}
