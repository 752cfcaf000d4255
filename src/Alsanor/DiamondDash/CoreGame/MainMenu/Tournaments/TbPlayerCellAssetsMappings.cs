/*
 * A ScriptableObject asset that holds the colors and sprites for team battle player table cells.
 * The General group styles the main player's row and supplies the filled and empty charm icons,
 * while the RedTeam and BlueTeam groups style other players' rows by team.
 * TeamBattlePlayerCellController and TeamBattlePlayerCellCharmController read these values through
 * Mapping.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "DD/Create TB PlayerCell asset data mappings")]
    public class TbPlayerCellAssetsMappings : ScriptableObject
    {
        /// <summary>
        /// Marked serializable so Unity stores this nested class inside the asset and shows it in
        /// the inspector.
        /// </summary>
        [System.Serializable]
        public class TbPlayerCellAssetMapping
        {
            [Header("General")]
            public Color UserNameColor;
            public Color UserScoreColor;
            public Sprite BgImage;
            public Sprite DailyCharm;
            public Sprite DailyCharmEmpty;
            public Sprite RoundCharm;
            public Sprite RoundCharmEmpty;
            public Sprite BoostCharm;
            public Sprite BoostCharmEmpty;
            [Header("RedTeam")]
            public Color RedCellUserNameColor;
            public Color RedCellUserScoreColor;
            public Sprite RedBgImg;
            [Header("BlueTeam")]
            public Color BlueCellUserNameColor;
            public Color BlueCellUserScoreColor;
            public Sprite BlueBgImg;
        }

        public TbPlayerCellAssetMapping Mapping;
    }
}
