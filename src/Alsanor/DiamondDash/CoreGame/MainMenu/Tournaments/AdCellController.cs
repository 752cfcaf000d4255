/*
 * Table cell offering a watch-ad button for a fixed coin reward. Configure must supply the
 * tournament root before a click, since the click plays a sound and forwards to that root. The
 * label is localized on Start and again on each language change while the cell is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Tacticsoft;
using Alsanor.DiamondDash.Foundation.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class AdCellController : NewBaseCellController
    {
        [SerializeField] TextMeshProUGUI _buttonTxt;
        [SerializeField] Button _button;
        [SerializeField] Animation _animation;
        private TournamentSceneRoot _root;

        public const RewardType ResourceType = RewardType.Coins;
        public const int RewardQuantity = 100;

        public void Configure(TournamentSceneRoot root)
        {
            _root = root;
        }

        void Start()
        {
            _button.onClick.AddListener(OnButtonClicked);
            UpdateLocalization();
        }

        /// <summary>
        /// The animation plays only when the cell is being activated with animated set.
        /// </summary>
        public void SetActive(bool active, bool animated)
        {
            gameObject.SetActive(active);
            if (active && animated)
            {
                _animation.Play();
            }
        }
        
        /// <summary>
        /// This subscription is paired with the one removed in OnDisable, so disabled cells get no
        /// language updates.
        /// </summary>
        private void OnEnable()
        {
            LocalizationService.Instance.LanguageChanged += UpdateLocalization;
        }

        private void OnDisable()
        {
            LocalizationService.Instance.LanguageChanged -= UpdateLocalization;
        }

        void UpdateLocalization() 
        {
            // The reward quantity is passed as the format argument of the label.
            _buttonTxt.text = L.Format("buttonAdColonyText", RewardQuantity);
        }

        void OnButtonClicked()
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            _root.OnWatchAdPressed();
        }
    }
}
