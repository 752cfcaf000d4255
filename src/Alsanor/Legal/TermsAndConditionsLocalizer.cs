/*
 * On Start, fills the required TMP_Text on this object with TermsLocalisation's text for the
 * chosen enum member.
 */
using TMPro;
using UnityEngine;

namespace Alsanor.Legal
{
    [RequireComponent(typeof(TMP_Text))]
    public class TermsAndConditionsLocalizer:MonoBehaviour
    {
        [SerializeField]
        private Text text;

        private void Start()
        {
            TMP_Text textField = GetComponent<TMP_Text>();
            textField.text = TermsLocalisation.GetLocalization(text.ToString());
        }

        /// <summary>
        /// Member names are the lookup keys, so renaming one changes the text looked up.
        /// </summary>
        public enum Text
        {
            title,
            header,
            terms,
            footer,
            button_agree
        }
    }
}
