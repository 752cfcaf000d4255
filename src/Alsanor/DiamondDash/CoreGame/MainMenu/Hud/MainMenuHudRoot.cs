/*
 * Root of the main menu HUD scene. It shows the gold, coins and lives counters for unlocked
 * features, opens the matching shop or get-lives screen when one is pressed, and exposes anchors
 * and counters for resource animations. After injection, OnPostConstruct registers the root with
 * the HUD controller service and binds the shop buttons. Configure must then be called to bind the
 * resource counters and apply feature visibility. Transitions between the full and minimal HUD
 * skip the animation and only switch interactivity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.MainMenu.GetLives;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Transitions;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
    [AddComponentMenu("[Menu]/Hud/MainMenuHudRoot")]
    public class MainMenuHudRoot : AnimatedSceneRoot
    {
        [Header("Resources")]
        [SerializeField]
        private GameObject _goldContainer;
        [SerializeField]
        private GameObject[] _goldFillers;
        [SerializeField]
        private ResourceView _goldResourceView;
        [SerializeField]
        private Button _goldButton;
        [SerializeField]
        private GameObject _coinsContainer;
        [SerializeField]
        private GameObject[] _coinsFillers;
        [SerializeField]
        private ResourceView _coinsResourceView;
        [SerializeField]
        private Button _coinsButton;
        [SerializeField]
        private GameObject _livesContainer;
        [SerializeField]
        private GameObject[] _livesFillers;
        [SerializeField]
        private LivesHudView _livesHudView;

        [Header("FlyUp Anchors")]
        [SerializeField]
        private Transform _livesPosition;
        [SerializeField]
        private Transform _goldPosition;
        [SerializeField]
        private Transform _coinsPosition;

        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private Injector _injector;

        [Inject]
        private Alsanor.DiamondDash.MainPlayer.IMainPlayer _mainPlayer;
        [Inject]
        private GameFeatures _gameFeatures;
        [Inject]
        private HudControllerService _hudAnimations;

        public override void OnPostConstruct()
        {
            // Registered before the base setup runs, so the service can reach this root from that
            // point on.
            _hudAnimations.hudRoot = this;
            base.OnPostConstruct();

            BindButtons();
        }

        protected override void BeforeTransition(SceneTransition from, SceneTransition to)
        {
            base.BeforeTransition(from, to);
            _canvasGroup.interactable = (to != SceneTransition.HudMinimal); // avoids receiving wrong press events when hidden
        }
        
        protected override IEnumerator CustomTransition(SceneTransition from, SceneTransition to)
        {
            // Switching between Show and HudMinimal, in either direction, ends at once without the
            // base animation. Any other pair of states runs the base transition.
            if(from == SceneTransition.Show && to == SceneTransition.HudMinimal || from == SceneTransition.HudMinimal && to == SceneTransition.Show) {
                yield break;
            }
            else {
                yield return base.CustomTransition(from,to);
            }   
        }

        /// <summary>
        /// Injects both counters and binds them to their view models, then applies feature
        /// visibility.
        /// </summary>
        public void Configure()
        {
            _goldResourceView.Configure(_injector);
            _coinsResourceView.Configure (_injector);
            UpdateView();
        }

        public void UpdateView()
        {
            var showCoins = _gameFeatures.IsUnlocked(GameFeature.Coins);
            var showGold = _gameFeatures.IsUnlocked(GameFeature.Gold);
            var showLives = _gameFeatures.IsUnlocked(GameFeature.LifeConsumption);

            // A container is shown only when its feature is unlocked, and its fillers take the
            // opposite state, so a locked resource is replaced by its fillers.
            _goldContainer.SetActive(showGold);
            _coinsContainer.SetActive(showCoins);
            _livesContainer.SetActive(showLives);

            UpdateFillers(_goldFillers, !showGold);
            UpdateFillers(_coinsFillers, !showCoins);
            UpdateFillers(_livesFillers, !showLives);

            // The lives view receives the root and the player only while lives are unlocked. Until
            // it has been given them once, its update loop skips its refresh.
            if(showLives) _livesHudView.Reconfigure(this, _mainPlayer);
        }

        private void UpdateFillers(GameObject[] fillers, bool show)
        {
            foreach (var filler in fillers)
            {
                filler.SetActive(show);
            }
        }

        private void BindButtons()
        {
            _goldButton.onClick.AddListener(OnGoldPressed);
            _coinsButton.onClick.AddListener(OnCoinsPressed);
        }

        private void OnGoldPressed()
        {
            // Any open coins shop is closed before the gold shop opens, so only one shop is shown
            // at a time. OnCoinsPressed does the same the other way round.
            CloseAny<ShopCoinsRoot>();
            var shopgCommand = _commandFactory.Get<ShowShopGoldAsyncCommand>();
            shopgCommand.ExecuteAsync();
        }

        private void OnCoinsPressed()
        {
            CloseAny<ShopGoldRoot>();
            var shopcCommand = _commandFactory.Get<ShowShopCoinsAsyncCommand>();
            shopcCommand.ExecuteAsync();
        }

        /// <summary>
        /// Public because the lives view calls it. Both shops are closed before the get-lives
        /// screen opens.
        /// </summary>
        public void OnLivesPressed()
        {
            CloseAny<ShopCoinsRoot>();
            CloseAny<ShopGoldRoot>();
            var cmd = _commandFactory.Get<ShowGetLivesAsyncCommand>();
            cmd.ExecuteAsync();
        }

        public RectTransform GetResourcePosition(ResourceType type)
        {
            Transform anchor;
            // Each of the three resource types maps to its fly-up anchor, and any other type
            // throws.
            switch (type)
            {
                case ResourceType.Live:
                    anchor = _livesPosition;
                    break;
                case ResourceType.Coins:
                    anchor = _coinsPosition;
                    break;
                case ResourceType.Gold:
                    anchor = _goldPosition;
                    break;
                default:
                    throw new NotImplementedException($"The requested ResourceType {type} is not deffined.");

            }
            // The cast gives null when the anchor is a plain Transform rather than a
            // RectTransform.
            return anchor as RectTransform;
        }

        /// <summary>The counter of gold or coins; null for the other resources.</summary>
        public ResourceView GetResourceView(ResourceType type)
        {
            return type == ResourceType.Gold ? _goldResourceView : type == ResourceType.Coins ? _coinsResourceView : null;
        }
    }
}
