/*
 * Shows the level-up modal with the new level, the player's image from the image cache, the XP
 * bonus percent, an optional gold bonus and one button whose label is collect, play or OK.
 * Configure must run first: it fills the texts, stores the gold bonus and whether play should
 * follow, and only then adds the button's click handler. Pressing the button blocks input, starts
 * the gold animation, dismisses the modal and, when play is due, waits on the shared coroutine
 * runner until no LevelUpRoot instance remains before loading the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Progression {
    using UnityEngine.UI;

    public class LevelUpRoot : ModalSceneRoot{

        [Header("Player Info")]
        [SerializeField]
        private TMPro.TextMeshProUGUI LevelNumberText;
        [SerializeField]
        private ImageCacheSpriteBehaviour UserImageCache;
        
        [Header("Xp Bonus")]
        [SerializeField]
        private GameObject XpBonusContainer;
        [SerializeField]
        private TMPro.TextMeshProUGUI XpBonusText;

        [Header("Gold Bonus")]
        [SerializeField]
        private GameObject GoldBonusContainer;
        [SerializeField]
        private TMPro.TextMeshProUGUI GoldBonusText;

        [Header("Scene Button")]
        [SerializeField]
        private Button _button;
        [SerializeField]
        private TMPro.TextMeshProUGUI ButtonText;

        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private CoroutineRunner _coroutineRunner;
        [Inject]
        private GameFeatures _gameFeatures;
        [Inject]
        private IRegularEventsModel _regularEventModel;
        [Inject]
        private IBackend _backend;
        [Inject]
        public IImageCacheService _imageCacheService;
        [Inject]
        private EffectManager _effectManager;
        [Inject]
        protected ViewModelController _viewModel;
        private bool _showPlayButton;
        private int? GoldBonus;

        public void Configure(int newLevel, GameFeature? featureUnlocked, bool mainMenuUnlocked)
        {
            // Play follows only when the main menu is still locked and no feature was unlocked;
            // for example, mainMenuUnlocked false with a null feature gives true.
            _showPlayButton = (!mainMenuUnlocked) && (!featureUnlocked.HasValue);

            LevelNumberText.text = newLevel.ToString();

            UserImageCache.Configure(_imageCacheService, FacebookManager.GetImageCacheIdForUser(_backend.GetUserId()));

            // The bonus fraction is turned into a rounded percent: 0.153 becomes 15.3, which shows
            // as "+ 15%". A value that rounds to 0 hides the container.
            int xpBonus = Mathf.RoundToInt(100.0f * BonusCalculator.CalculateBonusForLevel(newLevel));
            XpBonusText.text = string.Format("+ {0}%", xpBonus);
            XpBonusContainer.SetActive(xpBonus > 0);

            int goldBonus = GoldCalculator.CalculateGoldForLevel(newLevel);
            // The container is hidden first so that it shows only when the level grants gold.
            GoldBonusContainer.SetActive(false);
            // Collect takes the label even when play is due, and play still starts after the press
            // because OnButtonPressed checks _showPlayButton on its own.
            if(goldBonus > 0)
            {
                // GoldBonus stays null when there is no gold, so OnButtonPressed skips the
                // animation.
                GoldBonus = goldBonus;
                GoldBonusText.text = "+" + goldBonus;
                GoldBonusContainer.SetActive(true);
                ButtonText.text = L.Format("collect");
            }
            else if (_showPlayButton)
            {
                ButtonText.text = L.Format("button_play");
            }
            else
            {
                ButtonText.text = L.Format("button_ok");
            }

            // The button has no handler until Configure runs.
            _button.onClick.AddListener(OnButtonPressed);
        }

        public void OnButtonPressed()
        {
            // Stops further presses while the modal closes.
            _canvasGroup.interactable = false;

            if (GoldBonus.HasValue)
            {
                // The animation runs on this component, and Dismiss follows at once without
                // waiting for it.
                StartCoroutine(PlayGoldBonusAnimation(GoldBonus.Value));
            }

            Dismiss();

            if(_showPlayButton)
            {
                // Runs on the injected runner rather than this component so it can outlive this
                // root, whose scene is unloaded after Dismiss.
                _coroutineRunner.StartCoroutine(PlayGameWithDelay());
            }
        }
        
        private IEnumerator PlayGoldBonusAnimation(int GoldBonus)
        {
            // Waits for the effect manager to fly the gold amount from the bonus container to the
            // HUD.
            yield return _effectManager.AnimateResourceToHudFrom(ResourceType.Gold, GoldBonusContainer.transform, GoldBonus);
        }

        private IEnumerator PlayGameWithDelay()
        {
            // Unload Async might take a little bit longer during heavy load -> wait with playing
            yield return new WaitUntil(() => !SceneRoot.HasInstance<LevelUpRoot>());
            // The load is started but not awaited here.
            _commandFactory.Get<LoadIngameAsyncCommand>().ExecuteAsync(GameScenario.CreateBoostsLockedFunnelGameConfiguration(_gameFeatures));
        }
    }
}
