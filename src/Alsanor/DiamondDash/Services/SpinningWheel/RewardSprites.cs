/*
 * Unity asset that maps reward types to sprites for display. A lookup first searches the
 * serialized mapping list. If no entry matches, it builds a fresh mapping from a fixed
 * SpriteDatabase sprite for the eight boost reward types and throws for any other type.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    [CreateAssetMenu(menuName = "DD/Create reward sprites mappings")]
    public class RewardSprites : ScriptableObject
    {
        /// <summary>
        /// Serializable so Unity shows and saves entries inside the RewardSpriteMappings list in
        /// the asset inspector.
        /// </summary>
        [System.Serializable]
        public class RewardSpriteMapping
        {
            public RewardType RewardType;
            public Sprite RewardImage;
        }

        public List<RewardSpriteMapping> RewardSpriteMappings;

        public RewardSpriteMapping GetRewardSpriteMapping(RewardType rewardType)
        {
            // Find returns the first matching entry, so with duplicate reward types the earliest
            // one in the list wins.
            RewardSpriteMapping rewardSpriteMapping = RewardSpriteMappings.Find(mapping => mapping.RewardType == rewardType);

            //fall back using Sprite Database
            if (rewardSpriteMapping == null)
            {
                SpriteDatabase spriteDatabase = SpriteDatabase.Instance;
                Sprite fallbackSprite;
                switch (rewardType)
                {
                    case RewardType.Bomb:
                        fallbackSprite = spriteDatabase.BoostBomb;
                        break;
                    case RewardType.Time:
                        fallbackSprite = spriteDatabase.BoostTimeBonus;
                        break;
                    case RewardType.Color:
                        fallbackSprite = spriteDatabase.BoostColorSplash;
                        break;
                    case RewardType.EnhancedColor:
                        fallbackSprite = spriteDatabase.BoostEnhancedColorSplash;
                        break;
                    case RewardType.Hole:
                        fallbackSprite = spriteDatabase.BoostBlackHole;
                        break;
                    case RewardType.EnhancedHole:
                        fallbackSprite = spriteDatabase.BoostEnhancedBlackHole;
                        break;
                    case RewardType.Sort:
                        fallbackSprite = spriteDatabase.BoostCube;
                        break;
                    case RewardType.EnhancedSort:
                        fallbackSprite = spriteDatabase.BoostEnhancedCube;
                        break;
                    default:
                        // Types with neither a list entry nor a fallback, such as UnlimitedLife
                        // when it is not listed, raise KeyNotFoundException carrying the enum
                        // name.
                        throw new KeyNotFoundException(rewardType.ToString());
                }
                // The fallback mapping is a new object built on each call and is not added to
                // RewardSpriteMappings, so the same lookup repeats on every call.
                rewardSpriteMapping = GetNewRewardSpriteMapping(rewardType, fallbackSprite);
            }

            return rewardSpriteMapping;
        }

        private RewardSpriteMapping GetNewRewardSpriteMapping(RewardType rewardType, Sprite sprite)
        {
            return new RewardSpriteMapping { RewardType = rewardType, RewardImage = sprite };
        }
    }
}
