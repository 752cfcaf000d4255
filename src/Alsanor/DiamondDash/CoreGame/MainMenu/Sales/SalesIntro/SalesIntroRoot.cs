/*
 * Modal sales intro that shows speech-bubble text and an optional decoration image, taken from a
 * Configuration object that the caller fills.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales.SalesIntro
{
    public class SalesIntroRoot : ModalSceneRoot
    {
        [SerializeField]
        private TextMeshProUGUI _speechBubbleText;
        [SerializeField]
        private Image _decorationImage;

        public void Configure(Configuration configuration)
        {
            _speechBubbleText.text = configuration.SpeechBubbleText;
            // A null sprite hides the image and leaves its current sprite unchanged.
            _decorationImage.gameObject.SetActive(configuration.DecorationSprite != null);
            if (configuration.DecorationSprite != null)
                _decorationImage.sprite = configuration.DecorationSprite;
        }

        /// <summary>
        /// A plain data holder that ShowSalesIntroAsyncCommand fills from a promotion.
        /// </summary>
        public class Configuration
        {
            public string SpeechBubbleText;
            public Sprite DecorationSprite;
        }
    }
}
