/*
 * Maps named onboarding and early-game events to numeric funnel steps and reports them through
 * Funnel.Step. Initialize loads the table from a JSON text resource that maps each description to
 * a number, then subscribes to the player's level-up signal. The public Track methods build a
 * description string, usually with the player's current level in it, and pass it to the private
 * Track, which looks up the step number. A level-up also reports a feature unlock and, at one
 * configured level, an event on the injected adjust service. Initialize has to run first,
 * otherwise Track finds an empty table and only logs warnings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Tracking.Calls;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using System.Linq;

namespace Alsanor.DiamondDash.Services.GameTracking
{
    public class FunnelTracking : IFunnelTracking
    {
        private const string JsonPath = "Settings/FunnelSteps";

        [Inject]
        private IAdjustService _adjustService;
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private GameFeatures _gameFeatures;

        public FunnelTracking()
        {
        }

        /// <summary>
        /// Under automated testing it returns before loading anything, which leaves the table empty
        /// and attaches no level-up listener.
        /// </summary>
        public void Initialize()
        {
            if (TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                return;
            }

            TextAsset json = Resources.Load<TextAsset>(JsonPath);
            Dictionary<string, string> jsonResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(json.text);
            _funnelSteps = new Dictionary<string, uint>();
            foreach (var jsonStep in jsonResult)
            {
                string description = jsonStep.Key;
                // Spaces are stripped before parsing, so a value written as "1 200" becomes step
                // 1200. A non-numeric or negative value makes Convert.ToUInt32 throw, which ends
                // Initialize before the listener is added.
                uint number = Convert.ToUInt32(jsonStep.Value.Replace(" ", string.Empty));
                _funnelSteps[description] = number;
            }
            _mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
        }

        /// <summary>
        /// The feature check and the completion-level check are independent, so a single level-up
        /// can report both the unlock and the adjust event.
        /// </summary>
        private void OnLevelUp(int newLevel)
        {
            if (TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                return;
            }

            GameFeature? featureUnlocked = _gameFeatures.GetCurrentNotificableUnlockedFeature();
            if (featureUnlocked != null)
            {
                TrackLevelUp(featureUnlocked.Value);
            }
            if (newLevel == DdConfiguration.Services.Adjust.FunnelCompletedLevel)
            {
                _adjustService.Track("YOUR_ADJUST_EVENT_TOKEN");
            }
        }

        public void TrackIntroWelcomeScreen()
        {
            string description = "intro_welcomescreen";
            Track(description);
        }

        public void TrackIntroIngameTutorialTap(int tapNumber)
        {
            // For example, tapNumber 3 gives "intro_ingametutorial_tap3", which is reported only
            // if that exact key is in the JSON table.
            string description = "intro_ingametutorial_tap" + tapNumber;
            Track(description);
        }

        public void TrackIntroLogin()
        {
            string description = "intro_loginfacebook";
            Track(description);
        }

        public void TrackStartRound()
        {
            // The level is read at call time, so at level 4 this yields
            // "round_level4_startofround".
            string description = string.Format("round_level{0}_startofround", _mainPlayer.Level);
            Track(description);
        }

        public void TrackEndRound()
        {
            string description = string.Format("round_level{0}_endofround", _mainPlayer.Level);
            Track(description);
        }

        private void TrackLevelUp(GameFeature gameFeature)
        {
            if (TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                return;
            }

            // The enum member name is lowercased, so BombBoost unlocked at level 5 becomes
            // "levelup_level5_unlock_bombboost".
            string gameFeatureName = Enum.GetName(typeof(GameFeature), gameFeature);
            string lowerCaseFeatureName = gameFeatureName.ToLower();
            int level = _mainPlayer.Level;
            string description = string.Format("levelup_level{0}_unlock_{1}", level, lowerCaseFeatureName);
            Track(description);
        }

        public void TrackFeatureOpened(string featureName)
        {
            string description = string.Format("feature_level{0}_{1}", _mainPlayer.Level, featureName);
            Track(description);
        }

        public void TrackFreeGiftBoost()
        {
            if (TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                return;
            }

            GameFeature? featureUnlocked = _gameFeatures.GetCurrentNotificableUnlockedFeature();
            if (featureUnlocked != null)
            {
                // Only these five boosts count, and any other unlocked feature sends nothing.
                // TimeBoost at level 7 gives "freegift_level7_timeboost".
                List<GameFeature> boosts = new List<GameFeature>() { GameFeature.BombBoost, GameFeature.TimeBoost, GameFeature.ColorBoost, GameFeature.HoleBoost, GameFeature.SuperCubeBoost, };
                if (boosts.Contains(featureUnlocked.Value))
                {
                    string gameFeatureName = Enum.GetName(typeof(GameFeature), featureUnlocked);
                    string lowerCaseFeatureName = gameFeatureName.ToLower();
                    int level = _mainPlayer.Level;
                    string description = string.Format("freegift_level{0}_{1}", level, lowerCaseFeatureName);
                    Track(description);
                }
            }
        }

        private void Track(string description)
        {
            if (TrackingCallUtils.IgnoreForAutomatedTesting)
            {
                return;
            }

            // Players above level 15 are not tracked at all, while level 15 itself still is.
            if (_mainPlayer.Level > 15)
            {
                return;
            }
            // A description missing from the table is logged as a warning instead of throwing, so
            // a mismatched key silently drops that step.
            if (_funnelSteps.ContainsKey(description))
            {
                uint number = _funnelSteps[description];
                Funnel.Step(number, description);
            }
            else
            {
                Debug.LogWarning("Funnel tracking description not found: " + description);
            }
        }

        /// <summary>
        /// Starts out empty so that Track works before Initialize, which replaces it with the
        /// loaded table.
        /// </summary>
        private Dictionary<string, uint> _funnelSteps = new Dictionary<string, uint>();

        public class FunnelStep
        {
            public string Description;
            public int Number;
        }
    }
}
