/*
 * Editor-created asset that maps each tournament cell type to a background sprite and a position
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    [CreateAssetMenu(menuName = "DD/Create Tournament Cell Sprite Mappings")]
    public class TournamentCellSprites: ScriptableObject
    {

        

        public List<TournamentCellSpriteMapping> TournamentCellSpriteMappings;

        [System.Serializable]
        public class TournamentCellSpriteMapping
        {
            public TournamentCellType CellType;
            public Sprite CellBgImage;
            public Sprite CellPositionImage;
        }

        public TournamentCellSpriteMapping GetCellSpriteMapping(TournamentCellType cellType)
        {
            // List.Find returns the first matching mapping, or null when none matches. Duplicate
            // entries after the first are ignored.
            return TournamentCellSpriteMappings.Find(x => x.CellType == cellType);
        }
    }
}
