/*
 * Holds the fixed gem color layouts used by the first tutorial, one per board size. Each layout is
 * written as rows of pipe-separated definition codes. The static constructor converts every layout
 * once into an EntityColor grid through
 * BoardAccessor.ConvertLevelFieldDefinitionToEntityColorGrid. GetLevelLayoutForShape then only
 * picks the cached grid that matches the shape and the layout size.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Tutorial {

    using PuzzleCore;
    using System.Collections.Generic;
    using System;

    using static Alsanor.DiamondDash.CoreGame.Ingame.Utils.BoardAccessor;

    public class TutorialPatternModel : Model {
        public enum ShapeName {
            Tutorial_Phase1,
        }

        /// <summary>
        /// Filled by the static constructor from shapes7x8. Each grid is indexed [column, height],
        /// with height 0 taken from the last string of the definition.
        /// </summary>
        private static readonly Dictionary<ShapeName, EntityColor[,]> shapesAsColors7x8 = new Dictionary<ShapeName, EntityColor[,]>();

        /// <summary>
        /// There are 8 strings of 7 codes each, so the converted grid is EntityColor[7, 8]. The
        /// first string becomes the top height (7) and the last string becomes height 0.
        /// </summary>
        private static readonly Dictionary<ShapeName, string[]> shapes7x8 = new Dictionary<ShapeName, string[]> {
            {
                ShapeName.Tutorial_Phase1,
                new[] {
                    " o1 | o1 | o5 | o5 | o2 | o2 | o2 ",
                    " o5 | o2 | o5 | o5 | o4 | o2 | o4 ",
                    " o1 | o1 | o2 | o1 | o2 | o2 | o4 ",
                    " o1 | o2 | o5 | o2 | o2 | o1 | o1 ",
                    " o2 | o2 | o2 | o1 | o4 | o1 | o1 ",
                    " o3 | o3 | o3 | o2 | o4 | o1 | o1 ",
                    " o1 | o5 | o4 | o5 | o4 | o1 | o1 ",
                    " o4 | o5 | o4 | o5 | o2 | o2 | o4 "
                }
            }
        };

        private static readonly Dictionary<ShapeName, EntityColor[,]> shapesAsColors10x9 = new Dictionary<ShapeName, EntityColor[,]>();

        /// <summary>
        /// There are 9 strings of 10 codes each, so the converted grid is EntityColor[10, 9],
        /// indexed [column, height] like the 7x8 table.
        /// </summary>
        private static readonly Dictionary<ShapeName, string[]> shapes10x9 = new Dictionary<ShapeName, string[]> {
            {
                ShapeName.Tutorial_Phase1,
                new[] {
                    " o1 | o1 | o1 | o1 | o1 | o1 | o2 | o5 | o2 | o4 ",
                    " o1 | o1 | o4 | o5 | o2 | o2 | o2 | o1 | o1 | o5 ",
                    " o5 | o2 | o4 | o5 | o4 | o2 | o4 | o5 | o2 | o5 ",
                    " o1 | o1 | o2 | o1 | o2 | o2 | o4 | o1 | o1 | o2 ",
                    " o1 | o2 | o5 | o2 | o2 | o1 | o1 | o3 | o2 | o5 ",
                    " o2 | o2 | o2 | o1 | o4 | o1 | o3 | o2 | o4 | o5 ",
                    " o3 | o3 | o3 | o2 | o4 | o1 | o1 | o3 | o3 | o3 ",
                    " o1 | o5 | o4 | o5 | o4 | o1 | o1 | o1 | o5 | o4 ",
                    " o4 | o5 | o4 | o5 | o2 | o2 | o4 | o4 | o5 | o4 "
                }
            }
        };

        /// <summary>
        /// This runs once, before the first use of the type, so lookups find every listed shape
        /// already converted. An unknown code in any string makes DefinitionToColor throw, and the
        /// type then fails to initialize.
        /// </summary>
        static TutorialPatternModel() {
            foreach (var shape in TutorialPatternModel.shapes7x8) {
                TutorialPatternModel.shapesAsColors7x8[shape.Key] = ConvertLevelFieldDefinitionToEntityColorGrid(shape.Value);
            }
            foreach (var shape in TutorialPatternModel.shapes10x9) {
                TutorialPatternModel.shapesAsColors10x9[shape.Key] = ConvertLevelFieldDefinitionToEntityColorGrid(shape.Value);
            }
        }

        public TutorialPatternModel() {
        }

        /// <summary>
        /// Returns the cached array itself, not a copy, so a caller that writes into it changes the
        /// layout for every later caller. A shape missing from the table throws
        /// KeyNotFoundException, and a layout size other than the two handled ones throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static EntityColor[,] GetLevelLayoutForShape(ShapeName shape, LayoutSize currentLayout) {
            switch (currentLayout) {
                case LayoutSize.SevenByEight:
                    return TutorialPatternModel.shapesAsColors7x8[shape];
                // NineByTen is served from the 10x9 table, whose grid has 10 columns and 9
                // heights.
                case LayoutSize.NineByTen:
                    return TutorialPatternModel.shapesAsColors10x9[shape];
    
                default:
                        throw new ArgumentOutOfRangeException(nameof(currentLayout), currentLayout, null);
            }
        }
    }
}
