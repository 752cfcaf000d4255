/*
 * Registers a level-editor brush group containing two add-row-or-column brushes, one for rows and
 * one for columns, each using its sprite from the injected view config.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
    public class AddRowColumn : Feature
    {
        [Inject]
        LevelEditorViewConfig levelEditorViewConfig;

        [Priority(-60)]
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            brushGroups.Add(new BrushGroup("Add Row/Column BrushGroup", this.levelEditorViewConfig.addRowOrColumnBrushGroupSprite, new List<ABrush> {
                new AddRowOrColumnBrush(AddRowOrColumnBrush.Dimension.Row, this.levelEditorViewConfig.addRowBrushSprite),
                new AddRowOrColumnBrush(AddRowOrColumnBrush.Dimension.Column, this.levelEditorViewConfig.addColumnBrushSprite)
            }));
        }
    }
}
