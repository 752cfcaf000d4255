/*
 * Holds the prefabs, sprites and views that level editor features use to draw board entities and
 * their brush groups. The fields are grouped by the feature using them. FluidSpawnerReceiver reads
 * fluidSpawnerReceiverPrefab both for each receiver's view and for its brush group icon, taking
 * the icon from the prefab's first child SpriteRenderer.
 */
using UnityEngine;

namespace PuzzleCore
{
    public class LevelEditorViewConfig : View
    {
        // Spawning
        public EntityView fluidSpawnerReceiverPrefab;

        // ColorBox
        public Sprite colorBoxBrushGroupSprite;
        public SpriteView colorBoxSpriteView;

        // Ice
        public Sprite iceSprite;

        // Dirt
        public HitpointsView backgroundHitpointsView;

        // HiddenShapes
        public SpriteView hiddenShapesSpriteView;
        public Sprite hiddenShapeBrushGroupSprite;

        // Portal
        public EntityView portalEntrance;

        public EntityView portalExit;
        public Sprite portalBrushGroupSprite;

        // Spawner
        public EntityView emptyFieldPrefab;

        public Sprite gemBrushGroupSprite;
        public SpriteView gemSpriteView;

        /// <summary>
        /// Nested configs bundle the editor assets for shooters, climbing gems, drop items and
        /// jumpers.
        /// </summary>
        public ShooterEditorViewConfig shooter;
        public EntityView spawnerPrefab;

        // Trickling
        public ClimbingGemViewConfig climbingGem;

        public EntityView heatfieldView;
        public EntityView heatfieldResetView;

        public DropItemEditorViewConfig dropItem;
        public Sprite gold;
        public JumperEditorViewConfig jumper;

        public HitpointsView DirtHitpointsView;

        public SpriteView staticBlockerHitpointsView;
        public Sprite staticBlockerBrushGroupSprite;

        public HitpointsView strongStaticBlockerHitpointsView;
        public Sprite strongTricklingBlockerSprite;

        public SpriteView bombGemSpriteView;
        public Sprite bombGemBrushGroupSprite;
        public SpriteView freeMoveGemSpriteView;
        public Sprite freeMoveGemBrushGroupSprite;
        /// <summary>
        /// One view per line gem orientation, both sharing lineGemBrushGroupSprite.
        /// </summary>
        public SpriteView lineGemHorizontalSpriteView, lineGemVerticalSpriteView;
        public Sprite lineGemBrushGroupSprite;
        public Sprite rainbowSprite;

        // AddRowOrColumnBoosterSettings
        public Sprite addRowOrColumnBrushGroupSprite;

        public Sprite addRowBrushSprite;
        public Sprite addColumnBrushSprite;

        // ClearBoosterSettings
        public Sprite clearBrushSprite;


    }
}
