/*
 * String constants naming board entity types and, in the nested Definitions class, short codes for
 * them. The const values are baked into calling code at compile time, so changing one requires
 * rebuilding every assembly that uses it. Placeholder is the one static field and can be
 * reassigned at runtime.
 */
using UnityEngine;

namespace PuzzleCore
{
    public class EntityType
    {
        /// <summary>
        /// Each diamond has a type name and a separate prefab name constant; both hold the same
        /// string, but code that uses the prefab constant is kept apart from code that uses the
        /// type name.
        /// </summary>
        public const string GoldDiamond = "GoldDiamond";
        public const string GoldDiamondPrefab = "GoldDiamond";

        public const string LaserDiamond = "LaserDiamond";
        public const string LaserDiamondPrefab = "LaserDiamond";

        public const string LoveBurstDiamond = "LoveBurstDiamond";
        public const string LoveBurstDiamondPrefab = "LoveBurstDiamond";

        public const string MagicDiamond = "MagicDiamond";
        public const string MagicDiamondPrefab = "MagicDiamond";

        public const string TripleFireDiamond = "TripleFireDiamond";
        public const string TripleFireDiamondPrefab = "TripleFireDiamond";

        public const string PlasmaDiamond = "PlasmaDiamond";
        public const string PlasmaDiamondPrefab = "PlasmaDiamond";

        /// <summary>
        /// From here on, each value matches its constant's name exactly; Box is "Box".
        /// </summary>
        public const string FluidSpawnerReceiver = "FluidSpawnerReceiver";
        public const string Box = "Box";
        public const string Chain = "Chain";
        public const string ColorBox = "ColorBox";
        public const string DirtWithItem = "DirtWithItem";
        public const string GoldBox = "GoldBox";
        public const string Ice = "Ice";
        public const string TransparentBox = "TransparentBox";

        public const string BackgroundField = "BackgroundField";
        public const string EmptyField = "EmptyField";
        public const string Portal = "Portal";
        public const string PortalDisappearingItem = "PortalDisappearingItem";

        public const string Gem = "Gem";

        /// <summary>
        /// The four directional shooter names differ only by their direction suffix.
        /// </summary>
        public const string Shooter = "Shooter";
        public const string ShooterTarget = "ShooterTarget";
        public const string DirectionShooterRight = "DirectionShooterRight";
        public const string DirectionShooterUp = "DirectionShooterUp";
        public const string DirectionShooterLeft = "DirectionShooterLeft";
        public const string DirectionShooterDown = "DirectionShooterDown";
        public const string Spawner = "Spawner";

        public const string ClimbingGem = "ClimbingGem";
        public const string ClimbingGemSpawner = "ClimbingGemSpawner";
        public const string Flame = "Flame";
        public const string HeatField = "HeatField";

        public const string DropItem = "DropItem";
        public const string DropItemTarget = "DropItemTarget";
        public const string Gold = "Gold";
        public const string Jumper = "Jumper";
        public const string JumperTarget = "JumperTarget";
        public const string MovableCollectable = "MovableCollectable";
        public const string DropItemRadiusMovingTarget = "DropItemRadiusMovingTarget";
        public const string DropItemRadiusTarget = "DropItemRadiusTarget";
        public const string Water = "Water";
        public const string WaterOutlet = "WaterOutlet";

        public const string Dirt = "Dirt";
        public const string ExplodingBlocker = "ExplodingBlocker";
        public const string Granite = "Granite";
        public const string GrowingStaticBlocker = "GrowingStaticBlocker";
        public const string MultiTileBlocker = "MultiTileBlocker";
        public const string StaticBlocker = "StaticBlocker";
        public const string StrongStaticBlocker = "StrongStaticBlocker";
        public const string StrongTricklingBlocker = "StrongTricklingBlocker";
        public const string SwappableTricklingBlocker = "SwappableTricklingBlocker";

        /// <summary>
        /// Of this remover group, only GemGrower and SwappableObjectiveRemover have a code in
        /// Definitions.
        /// </summary>
        public const string GemGrower = "GemGrower";
        public const string BlockerRemover = "BlockerRemover";
        public const string ColorRemoverFragment = "ColorRemoverFragment";
        public const string CrossRemover = "CrossRemover";
        public const string FirstBlockerRemover = "FirstBlockerRemover";
        public const string FrozenTargeter = "FrozenTargeter";
        public const string JumpingCracker = "JumpingCracker";
        public const string ObjectiveRemover = "ObjectiveRemover";
        public const string RayRemover = "RayRemover";
        public const string StrongBlockerRemover = "StrongBlockerRemover";
        public const string SwappableObjectiveRemover = "SwappableObjectiveRemover";

        /// <summary>
        /// Unlike its neighbours this is a static field rather than const, so it cannot appear in a
        /// switch case label or an attribute argument, and any code may overwrite it.
        /// </summary>
        public static string Placeholder = "Placeholder";

        /// <summary>
        /// Bomb and BombGem are separate type names but share the code "b" in Definitions.
        /// </summary>
        public const string Bomb = "Bomb";
        public const string BombGem = "BombGem";
        public const string FreeMoveGem = "FreeMoveGem";
        public const string LineGem = "LineGem";
        public const string Rainbow = "Rainbow";
        public const string ColorRemover = "ColorRemover";
        public const string ColorReplacer = "ColorReplacer";

        /// <summary>
        /// Short codes paired with the names above. Comparisons on them are case sensitive, so Box
        /// "b" and ColorBox "B" are different codes.
        /// </summary>
        public class Definitions
        {
            /// <summary>
            /// The diamond codes are multi-character and do not equal any other code in this class.
            /// </summary>
            public const string GoldDiamond = "diaGo";
            public const string LaserDiamond = "ladia";
            public const string LoveBurstDiamond = "diaLb";
            public const string MagicDiamond = "diaM";
            public const string TripleFireDiamond = "tridia";
            public const string PlasmaDiamond = "diaPl";

            /// <summary>
            /// Codes repeat across groups: "b" serves Box, BackgroundField, Bomb and BombGem, and
            /// "r" serves FluidSpawnerReceiver, HeatFieldReset and Rainbow, so a code alone does
            /// not identify one entry.
            /// </summary>
            public const string FluidSpawnerReceiver = "r";
            public const string Box = "b";
            public const string Chain = "c";
            public const string ColorBox = "B";
            public const string DirtWithItem = "d";
            public const string GoldBox = "g";
            public const string Ice = "i";
            public const string TransparentBox = "p";

            /// <summary>
            /// The field codes share letters with other groups: "b" with Box and "H" with
            /// HorizontalLineGem.
            /// </summary>
            public const string BackgroundField = "b";
            public const string HiddenShape = "H";
            public const string Portal = "P";
            public const string EmptyField = "x";

            public const string Gem = "o";

            public const string Shooter = "l";
            public const string ShooterTarget = "M";
            /// <summary>
            /// DirectionShooterUp is "U" and DirectionShooterDown is lowercase "u", so the
            /// direction depends on letter case.
            /// </summary>
            public const string DirectionShooterRight = "R";
            public const string DirectionShooterUp = "U";
            public const string DirectionShooterLeft = "L";
            public const string DirectionShooterDown = "u";
            /// <summary>
            /// Spawner's "s" is the same code as StaticBlocker's "s".
            /// </summary>
            public const string Spawner = "s";

            public const string ClimbingGem = "C";
            public const string ClimbingGemSpawner = "&";
            public const string Flame = "F";
            public const string HeatField = "h";
            public const string HeatFieldReset = "r";

            public const string DropItem = "D";
            public const string DropItemTarget = "^";
            /// <summary>
            /// Gold's "g" is the same code as GoldBox's "g".
            /// </summary>
            public const string Gold = "g";
            public const string Jumper = "j";
            public const string JumperTarget = "t";
            /// <summary>
            /// This code and StrongTricklingBlocker's use non-ASCII characters, so any text
            /// compared against them must keep those characters intact.
            /// </summary>
            public const string MovableCollectable = "ᴹ";
            public const string DropItemRadiusTarget = "~";
            public const string DropItemRadiusMovingTarget = "@";
            public const string Water = "w";
            public const string WaterOutlet = "W";

            /// <summary>
            /// Dirt's "d" repeats DirtWithItem's code.
            /// </summary>
            public const string Dirt = "d";
            public const string ExplodingBlocker = "e";
            public const string Granite = "G";
            public const string GrowingStaticBlocker = ">";
            public const string MultiTileBlocker = "m";
            public const string StaticBlocker = "s";
            public const string StrongStaticBlocker = "S";
            public const string StrongTricklingBlocker = "ß";
            public const string SwappableTricklingBlocker = "T";

            /// <summary>
            /// GemGrower "Gg" and ColorReplacer "cr" are among the few multi-letter codes outside
            /// the diamonds.
            /// </summary>
            public const string GemGrower = "Gg";
            public const string SwappableObjectiveRemover = "#";

            public const string Bomb = "b";
            public const string BombGem = "b";
            public const string FreeMoveGem = "f";
            /// <summary>
            /// LineGem has a single type name above but three codes here, one per direction: H, V
            /// and X.
            /// </summary>
            public const string HorizontalLineGem = "H";
            public const string VerticalLineGem = "V";
            public const string CrossLineGem = "X";
            public const string Rainbow = "r";
            public const string ColorRemover = "c";
            public const string ColorReplacer = "cr";

            /// <summary>
            /// Like HiddenShape and HeatFieldReset, Wildcard has no matching type name constant.
            /// </summary>
            public const string Wildcard = "*";
        }
    }
}
