/*
 * Fills one row of the team battle leaderboard. Configure sets the player's name, score and total
 * bonus. It picks background and text colors: general ones for the main player, or the red or blue
 * set by team. It then loads the avatar through the image cache and configures the three charm
 * badges. Tapping the row opens the charms overview, built from the same player and team stored by
 * Configure. Configure must therefore run before the row can be tapped.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    using System;
    using Tacticsoft;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Core;
    using Alsanor.DiamondDash.Services.ImageCache;
    using UnityEngine.SceneManagement;
    using CharmsOverview;
    using Foundation.Utils;

    public class TeamBattlePlayerCellController : NewBaseCellController
    {
        [SerializeField]
        private TbPlayerCellAssetsMappings _assetMapping;
        
        [SerializeField]
        private ImageCacheSpriteBehaviour _userImageCache;

        [SerializeField]
        private Text _userNameTxt;

        [SerializeField]
        private TextMeshProUGUI _userScoreTxt;

        [SerializeField]
        private TextMeshProUGUI _bonusTxt;

        [SerializeField]
        private TeamBattlePlayerCellCharmController _dailyCharm;

        [SerializeField]
        private TeamBattlePlayerCellCharmController _roundCharm;

        [SerializeField]
        private TeamBattlePlayerCellCharmController _boostCharm;

        private TeamBattleRoot _tbRoot;
        
        [SerializeField]
        private Button _cellInteractionButton;
        
        private TeamBattlePlayer _player;
        private TeamBattleTeam.Color _teamColor;

        /// <summary>
        /// Adding the listener on enable and removing it on disable keeps exactly one listener
        /// while the cell is active, even when pooled cells are enabled and disabled many times.
        /// </summary>
        private void OnEnable()
        {
            _cellInteractionButton.onClick.AddListener(OnCellInteraction);
        }

        private void OnDisable()
        {
            _cellInteractionButton.onClick.RemoveListener(OnCellInteraction);
        }

        public void Configure(TeamBattleRoot tbRoot, TeamBattlePlayer player, TeamBattleTeam.Color teamColor, int row)
        {
            _tbRoot = tbRoot;
            _player = player;
            _teamColor = teamColor;

            // The main player is shown as the localized "you" label, and other players by Facebook
            // first name. When neither applies, the text is left as it was.
            if (_player.IsMainPlayer(_tbRoot.Backend))
            {
                _userNameTxt.text = L.Format("label_you");
            }
            else if (_player.FacebookUserData != null)
            {
                _userNameTxt.text = _player.FacebookUserData.FirstName;
            }
            TextUtils.FormatScore(_userScoreTxt, player.Highscore);

            var teamBonus = _tbRoot.TbModel.GetTeam(_teamColor).GetTeamBonus();
            // The charm bonus and team bonus are fractions that are added, scaled and rounded. For
            // example, 0.15 plus 0.05 gives 20, shown as "+20%".
            _bonusTxt.text = "+" + Mathf.RoundToInt((player.GetCharmBonus() + teamBonus) * 100) + "%";

            Sprite bgimg;
            Color userNameColor;
            Color userScoreColor;

            // The main player's row uses the general colors whatever the team. Other rows use the
            // Red set for red, and the Blue set for any other color.
            if (_player.IsMainPlayer(_tbRoot.Backend))
            {
                bgimg = _assetMapping.Mapping.BgImage;
                userNameColor = _assetMapping.Mapping.UserNameColor;
                userScoreColor = _assetMapping.Mapping.UserScoreColor;
            }
            else
            {
                if (_teamColor == TeamBattleTeam.Color.Red)
                {
                    bgimg = _assetMapping.Mapping.RedBgImg;
                    userNameColor = _assetMapping.Mapping.RedCellUserNameColor;
                    userScoreColor = _assetMapping.Mapping.RedCellUserScoreColor;
                }
                else
                {
                    bgimg = _assetMapping.Mapping.BlueBgImg;
                    userNameColor = _assetMapping.Mapping.BlueCellUserNameColor;
                    userScoreColor = _assetMapping.Mapping.BlueCellUserScoreColor;
                }
            }
            ConfigureBackgroundSprite(bgimg);
            _userNameTxt.color = userNameColor;
            _userScoreTxt.color = userScoreColor;
            
            // Players without Facebook data pass a null id, so the avatar is configured with no
            // cached image.
            string imageCacheId = null;
            if(_player.FacebookUserData != null)
            {
                imageCacheId = Alsanor.DiamondDash.Services.Social.Facebook.FacebookManager.GetImageCacheIdForUser(_player.FacebookUserData.UserId);
            }
            _userImageCache.Configure(_tbRoot.ImageCacheService, imageCacheId);

            // Each badge gets the same player and team, and differs only by charm type.
            _dailyCharm.Configure(_tbRoot, TeamBattleCharm.Daily, _player, _teamColor);
            _roundCharm.Configure(_tbRoot, TeamBattleCharm.Round, _player, _teamColor);
            _boostCharm.Configure(_tbRoot, TeamBattleCharm.Boost, _player, _teamColor);
        }
        
        private void OnCellInteraction()
        {
            // The command is started and its result is not waited on, so the tap handler returns
            // at once.
            var command = _tbRoot._commandFactory.Get<ShowCharmsOverviewAsyncCommand>();
            command.ExecuteAsync(GetCharmsOverviewConfiguration());
        }
        
        /// <summary>
        /// Builds one entry for each charm plus a team bonus entry, all from the player and team
        /// set in Configure.
        /// </summary>
        private CharmsOverviewRoot.Configuration GetCharmsOverviewConfiguration()
        {
            return new CharmsOverviewRoot.Configuration
            {
                DailyCharm = GetCharmsOverviewCharmConfiguration(TeamBattleCharm.Daily),
                RoundCharm = GetCharmsOverviewCharmConfiguration(TeamBattleCharm.Round),
                BoostCharm = GetCharmsOverviewCharmConfiguration(TeamBattleCharm.Boost),
                TeamBonusCharm = GetCharmsOverviewTeamBonusConfiguration(),
            };
        }

        /// <summary>
        /// The team bonus level is the number of maxed charms, out of the number of TeamBattleCharm
        /// values. The bonus is floored here but rounded in the row text, so 0.199 shows 19 in the
        /// overview and 20 in the row.
        /// </summary>
        private CharmsOverviewRoot.CharmConfiguration GetCharmsOverviewTeamBonusConfiguration()
        {
            return new CharmsOverviewRoot.CharmConfiguration
            {
                Level = _player.GetMaxedCharmsCount(),
                MaxLevel = System.Enum.GetNames(typeof(TeamBattleCharm)).Length,
                ScoreBonus = Mathf.FloorToInt(_tbRoot.TbModel.GetTeam(_teamColor).GetTeamBonus() * 100),
                ProgressCurrent = _player.GetMaxedCharmsCount(),
                ProgressGoal = System.Enum.GetNames(typeof(TeamBattleCharm)).Length,
            };
        }
        
        /// <summary>
        /// Progress is measured within the current level: count minus the last goal, against the
        /// current goal minus the last goal. For example, a count of 7 with goals 5 and 10 gives 2
        /// of 5. A count of 12 gives 7, which Min caps to 5 so the bar never overflows.
        /// </summary>
        private CharmsOverviewRoot.CharmConfiguration GetCharmsOverviewCharmConfiguration(TeamBattleCharm charmType)
        {
            var configuration = new CharmsOverviewRoot.CharmConfiguration();
            configuration.Level = _player.GetCharmLevel(charmType);
            configuration.MaxLevel = _player.GetMaxCharmLevel(charmType);
            configuration.ScoreBonus = Mathf.FloorToInt(_player.GetCharmBonus(charmType) * 100);
            var progressCurrent = _player.GetCharmsCount(charmType) - _player.GetCharmLevelLastGoal(charmType);
            var progressGoal = _player.GetCharmLevelCurrentGoal(charmType) - _player.GetCharmLevelLastGoal(charmType);
            configuration.ProgressCurrent = Mathf.Min(progressCurrent, progressGoal);
            configuration.ProgressGoal = progressGoal;
            return configuration;
        }
    }
}
