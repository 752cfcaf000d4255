/*
 * Applies the font service to the TextMeshPro labels on its own object and its children, once at
 * Start and again, with the previous config and charset, when the service handles a language
 * change. Setting doNotLocalize skips both passes.
 */
using UnityEngine;
using TMPro;

namespace Alsanor.DiamondDash
{
    public class LabelFontsLocalizer : MonoBehaviour
    {
        public bool doNotLocalize = false;

        // Use this for initialization
        void Start()
        {
            Localize();
        }

        public void Localize()
        {
            if (doNotLocalize) return;

            // The true argument includes inactive children, and the result also contains any label
            // on this object itself.
            TMP_Text[] labels = GetComponentsInChildren<TMP_Text>(true);
            for (int i = 0; i < labels.Length; ++i)
            {
                var label = labels[i];
                // A child label that carries its own LabelFontsLocalizer is skipped here and left
                // to that component.
                if (label.gameObject == this.gameObject || label.GetComponent<LabelFontsLocalizer>() == null)
                {
                    FontsLocalizationService.Instance.LocalizeLabel(labels[i]);
                }
            }
        }

        public void Localize(FontsLocalizationConfig oldConfig, LocalizationConstants.CharsetType oldCharset)
        {
            if (doNotLocalize) return;

            TMP_Text[] labels = GetComponentsInChildren<TMP_Text>(true);
            for (int i = 0; i < labels.Length; ++i)
            {
                var label = labels[i];
                if (label.gameObject == this.gameObject || label.GetComponent<LabelFontsLocalizer>() == null)
                {
                    FontsLocalizationService.Instance.LocalizeLabel(labels[i], oldConfig, oldCharset);
                }
            }
        }
    }
}
