/*
 * Team battle variant of the score result modal: after the shared setup it stores the team battle
 * score and colours the header banner and charm bonus label by team.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult
{
	using MainMenu.Tournaments.TeamBattle.Core;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

	public class ScoreResultTeamBattleRoot : ScoreResultRoot
	{
		[Header("Team Battle")]
		[SerializeField]
		private Sprite _blueTeamBanner;

		[SerializeField]
		private Sprite _redTeamBanner;

		[SerializeField]
		private Color _blueTeamTextColor;

		[SerializeField]
		private Color _redTeamTextColor;

		[SerializeField]
		private Image _headerBannerImage;

		[SerializeField]
		private TextMeshProUGUI _headerBannerText;

		[SerializeField]
		private TextMeshProUGUI _charmBonusTxt;

		public void Configure(IngameStatisticsModel ingameStatisticsModeldata, int tbScoreBonus, TeamBattleTeam.Color? teamColor)
		{
			// Base setup runs first so the statistics model and shared texts are in place.
			base.Configure(ingameStatisticsModeldata);
			_score = ingameStatisticsModeldata.ScoreWithTBCharmAndTeamBonus;
			// Only Red selects the red assets; Blue or a null team colour fall back to the blue
			// banner, name and text colour.
			_headerBannerImage.sprite = teamColor == TeamBattleTeam.Color.Red ? _redTeamBanner : _blueTeamBanner;
			_headerBannerText.text = L.Format(teamColor == TeamBattleTeam.Color.Red ? "tb_redteam_name" : "tb_blueteam_name");
			_charmBonusTxt.text = L.Format("tb_charms_bonus_label", tbScoreBonus);
			_charmBonusTxt.color = teamColor == TeamBattleTeam.Color.Red ? _redTeamTextColor : _blueTeamTextColor;
		}
	}
}
