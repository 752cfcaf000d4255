/*
 * Fills the weekly tournament profile modal from a player model and a caller-supplied sprite:
 * name, avatar, level, all-time highscore formatted by L.FormatNumber, and gold, silver and bronze
 * medal counts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.ProfileInfo
{
    public class WTProfileInfoRoot : ModalSceneRoot
    {
        [Inject]
        public WeeklyTournamentModel WeeklyTournamentModel;

        [SerializeField]
        private TextMeshProUGUI _playerNameTextField;

        [SerializeField]
        private TextMeshProUGUI _levelTextField;

        [SerializeField]
        private TextMeshProUGUI _allTimeHighscoreTextField;

        [SerializeField]
        private TextMeshProUGUI _bronzeMedalCountTextField;

        [SerializeField]
        private TextMeshProUGUI _silverMedalCountTextField;

        [SerializeField]
        private TextMeshProUGUI _goldMedalCountTextField;

        [SerializeField]
        private Image _playerAvatar;

        /// <summary>
        /// Both FacebookUserData and BackendPlayerData are dereferenced, so the model must carry
        /// both. A medal count shows x0 when GetAwards returns null or when that single count has
        /// no value. A gold count of 3 reads x3.
        /// </summary>
        public void Configure(WeeklyTournamentPlayerModel playerData, Sprite userSprite)
        {
            _playerNameTextField.text = playerData.FacebookUserData.Name;
            // The sprite is used as passed; this root loads no image itself.
            _playerAvatar.sprite = userSprite;
            _levelTextField.text = playerData.BackendPlayerData.Level.ToString();
            _allTimeHighscoreTextField.text = L.FormatNumber(playerData.BackendPlayerData.AllTimeHighscore);

            UserAwards userAwards = playerData.BackendPlayerData.GetAwards();

            // Computed once and reused for every missing count.
            var defaultMedalCountString = ConvertMedalCountToString(0);
            if (userAwards != null)
            {
                _goldMedalCountTextField.text = userAwards.GoldMedalCount.HasValue
                    ? ConvertMedalCountToString(userAwards.GoldMedalCount.Value)
                    : defaultMedalCountString;
                _silverMedalCountTextField.text = userAwards.SilverMedalCount.HasValue
                    ? ConvertMedalCountToString(userAwards.SilverMedalCount.Value)
                    : defaultMedalCountString;
                _bronzeMedalCountTextField.text = userAwards.BronzeMedalCount.HasValue
                    ? ConvertMedalCountToString(userAwards.BronzeMedalCount.Value)
                    : defaultMedalCountString;
            }
            else
            {
                _goldMedalCountTextField.text = defaultMedalCountString;
                _silverMedalCountTextField.text = defaultMedalCountString;
                _bronzeMedalCountTextField.text = defaultMedalCountString;
            }
        }

        /// <summary>
        /// Prefixes the count with x, so 0 becomes x0 and 12 becomes x12.
        /// </summary>
        private static string ConvertMedalCountToString(int count)
        {
            return $"x{count}";
        }
    }
}
