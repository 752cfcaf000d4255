/*
 * Draws one charm badge in a team battle player cell. Configure writes the player's level for the
 * given charm as text. It sets a fill image to the progress toward the next level, and it layers
 * that charm's filled sprite over its empty sprite, both taken from TbPlayerCellAssetsMappings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    public class TeamBattlePlayerCellCharmController : MonoBehaviour
    {
        [Inject]
        private IFacebookManager _facebookManager;

        [SerializeField]
        private TbPlayerCellAssetsMappings _assetMapping;
        
        [SerializeField]
        private TextMeshProUGUI _quanitityTxt;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Image _imageProgress;

        private TeamBattlePlayer _player;
        private TeamBattleTeam.Color _teamColor;

        /// <summary>
        /// Which charm this badge shows. It is set by each Configure call.
        /// </summary>
        public TeamBattleCharm CharmType { get; private set; }

        public void Configure(TeamBattleRoot tbRoot, TeamBattleCharm charmType, TeamBattlePlayer player, TeamBattleTeam.Color teamColor)
        {
            CharmType = charmType;
            _player = player;
            _teamColor = teamColor;
            // The number shows the charm level, not the raw charm count.
            _quanitityTxt.text = _player.GetCharmLevel(CharmType).ToString();
            // Image.fillAmount is clamped to the range 0 to 1, so a progress of 0.4 fills 40
            // percent of the filled sprite.
            _imageProgress.fillAmount = _player.GetCharmLevelProgress(CharmType);

            // The empty sprite is the base and the filled sprite is drawn as the partial fill on
            // top. A charm type that is not listed here keeps whatever sprites the badge had
            // before.
            switch(CharmType)
            {
                case TeamBattleCharm.Daily: 
                    _image.sprite = _assetMapping.Mapping.DailyCharmEmpty;
                    _imageProgress.sprite = _assetMapping.Mapping.DailyCharm;
                    break;
                case TeamBattleCharm.Boost: 
                    _image.sprite = _assetMapping.Mapping.BoostCharmEmpty;
                    _imageProgress.sprite = _assetMapping.Mapping.BoostCharm;
                    break;
                case TeamBattleCharm.Round: 
                    _image.sprite = _assetMapping.Mapping.RoundCharmEmpty;
                    _imageProgress.sprite = _assetMapping.Mapping.RoundCharm;
                    break;
            }
        }
    }
}
