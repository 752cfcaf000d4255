/*
 * Fills a caller-supplied dictionary with a snapshot of player state for tracking calls. The
 * snapshot covers level, currencies, lives and boost counts, the backend user id, unlimited-lives
 * time left, the first active regular event, promotion status, screen layout, Facebook login and
 * ad personalisation consent. Keys are written with the indexer, so existing entries of the same
 * name are overwritten. Optional keys are left out when their condition fails.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.Tracking.Parameters;

namespace Alsanor.DiamondDash.Services.GameTracking
{
    public class TrackingParametersProvider : IParameterProvider
    {
        [Inject]
        protected IBackend _backend;
        [Inject]
        protected IMainPlayer _mainPlayer;
        [Inject]
        protected IRegularEventsModel _events;
        [Inject]
        protected IPromotionManager _promotionManager;
        [Inject]
        protected IFacebookManager _facebookManager;
        [Inject]
        protected UserSettings _userSettings;

        /// <summary>
        /// Virtual so that a subclass can call this first and then add its own keys.
        /// </summary>
        public virtual void AddParametersTo(Dictionary<string, object> data)
        {
            data["level"] = _mainPlayer.Level;
            data["gold_pit"] = _mainPlayer.Gold.Amount;
            data["coins_pit"] = _mainPlayer.Coins.Amount;
            data["lives_pit"] = _mainPlayer.Lives.Amount;
            data["bomb_pit"] = _mainPlayer.GetBoost(BoostType.BaseType.MysticBomb).Amount;
            data["time_pit"] = _mainPlayer.GetBoost(BoostType.BaseType.TimeBonus).Amount;
            data["color_pit"] = _mainPlayer.GetBoost(BoostType.BaseType.ColorSplash).Amount;
            data["hole_pit"] = _mainPlayer.GetBoost(BoostType.BaseType.BlackHole).Amount;
            data["sort_pit"] = _mainPlayer.GetBoost(BoostType.BaseType.SuperCube).Amount;
            data["ddbeuserid"] = _backend.GetUserId();

            if (_mainPlayer.Lives.IsUnlimited())
            {
                if (_mainPlayer.Lives.UnlimitedEndDate.HasValue)
                {
                    var remaining = _mainPlayer.Lives.UnlimitedEndDate.Value.Subtract(DateTime.UtcNow);
                    // Whole hours left, rounded down and stored as a double: 2 h 45 min gives 2.
                    // If the end date has passed while the lives still report unlimited, the value
                    // goes negative, so 30 minutes past gives -1.
                    data["u_lives_pit"] = Math.Floor(remaining.TotalHours);
                }
            }

            if (_events.IsInitialized)
            {
                var activeEvents = _events.GetActiveEvents();
                // Only the first entry of the active list is reported. Both keys are absent when
                // the model isn't initialized or no event is active.
                if (activeEvents.Count >= 1)
                {
                    var currentEvent = activeEvents[0];
                    data["current_event_id"] = currentEvent.Id;
                    data["current_event_type"] = currentEvent.EventType;
                }
            }

            var currentSaleActive = _promotionManager.IsPromotionAvailable();
            // Stored as 1 or 0 rather than as a bool, unlike fb and gdpr_ad below.
            data["current_sale_active"] = (currentSaleActive ? 1 : 0);
            if (currentSaleActive) {
                data["current_sale_id"] = _promotionManager.CurrentPromotion.Identifier;
            }

            data["layout"] = (ScreenFormatDetectionHelper.IsLandscape() ? "landscape" : "portrait");
            data["fb"] = _facebookManager.IsLoggedIn;
            data["gdpr_ad"] = _userSettings.AdPersonalised;
        }
    }
}
