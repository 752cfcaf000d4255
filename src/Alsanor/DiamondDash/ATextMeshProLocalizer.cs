using System.Globalization;
using TMPro;
using UnityEngine;

namespace Alsanor.DiamondDash
{
    /// <summary>
    /// Sets the TextMeshPro label on its object to the text of its key while enabled, and again on
    /// every Refresh. Subclasses say where the text comes from and when the language changes.
    /// </summary>
    public abstract class ATextMeshProLocalizer : MonoBehaviour
    {
        [SerializeField]
        private string _key;

        public string Key
        {
            get { return _key; }
            set { _key = value; Refresh(); }
        }

        public abstract CultureInfo CultureInfo { get; }

        protected abstract string GetText(string key);

        protected abstract void AddLanguageChangedListener();

        protected abstract void RemoveLanguageChangedListener();

        protected virtual void OnEnable()
        {
            AddLanguageChangedListener();
            Refresh();
        }

        protected virtual void OnDisable()
        {
            RemoveLanguageChangedListener();
        }

        public void Refresh()
        {
            var label = GetComponent<TMP_Text>();
            if (label != null && !string.IsNullOrEmpty(_key))
            {
                label.text = GetText(_key);
            }
        }
    }
}
