/*
 * Holds inspector-assigned sprites for resources, boosts, tournament ranks, shop packages, friend
 * life requests and missions, and exposes the last-awakened instance through the static Instance
 * property. There is no lookup by key: the sprites are public fields, so a new sprite needs a new
 * field and an inspector assignment.
 */
using UnityEngine;


namespace Alsanor.DiamondDash.Foundation
{
    public class SpriteDatabase : MonoBehaviour
    {
        /// <summary>
        /// Null until some instance's Awake runs. Every Awake overwrites it, so with two instances
        /// the later one wins, and nothing here resets it when the object is destroyed.
        /// </summary>
        public static SpriteDatabase Instance { get; private set; }

        // Resources
        [Header("Resources")]
        public Sprite ResourceLive;
        public Sprite ResourceGold;
        public Sprite ResourceGoldFlipped;
        public Sprite ResourceCoin;
        public Sprite ResourceXp;

        // Boosts
        [Header("Boosts")] 
        public Sprite BoostBomb;
        public Sprite BoostTimeBonus;
        public Sprite BoostColorSplash;
        public Sprite BoostBlackHole;
        public Sprite BoostCube;
        public Sprite BoostEnhancedColorSplash;
        public Sprite BoostEnhancedBlackHole;
        public Sprite BoostEnhancedCube;
        
        // Weekly Tournament
        [Header("WeeklyTournament")]
        public Sprite RankingPlace1;
        /// <summary>
        /// Only places 1 to 3 have sprites here.
        /// </summary>
        public Sprite RankingPlace2;
        public Sprite RankingPlace3;
        
        // Shop
        [Header("Shop")]
        public Sprite DecorationGold;
        /// <summary>
        /// Gold and coin packages have five numbered sprites each, and nothing in this class maps
        /// those numbers to particular offers.
        /// </summary>
        public Sprite PackageGold1;
        public Sprite PackageGold2;
        public Sprite PackageGold3;
        public Sprite PackageGold4;
        public Sprite PackageGold5;

        public Sprite DecorationCoin;
        public Sprite PackageCoin1;
        public Sprite PackageCoin2;
        public Sprite PackageCoin3;
        public Sprite PackageCoin4;
        public Sprite PackageCoin5;

        // Multifriend selector
        [Header("MultiFriendSelector")]
        public Sprite SendLive;
        /// <summary>
        /// Sending and asking for lives each get a separate sprite.
        /// </summary>
        public Sprite AskLive;
        
        // Missions
        [Header("Missions")]
        public Sprite MissionBoost;
        public Sprite MissionBomb;
        public Sprite MissionColor;
        public Sprite MissionHole;
        public Sprite MissionSort;
        public Sprite MissionTime;
        public Sprite MissionCoins;
        public Sprite MissionDiamonds;
        public Sprite MissionFire;
        public Sprite MissionDiamondFire;
        public Sprite MissionGems;
        public Sprite MissionGemBlue;
        public Sprite MissionGemRed;
        public Sprite MissionGemYellow;
        public Sprite MissionGemPurple;
        public Sprite MissionGemGreen;
        public Sprite MissionLife;
        public Sprite MissionMysteryBox;
        public Sprite MissionRounds;
        public Sprite MissionWoodenWheel;
        public Sprite MissionDiamondWheel;
        public Sprite MissionXP;
        
        /// <summary>
        /// Unity does not guarantee the order in which scripts receive Awake, so another script's
        /// Awake may still see Instance as null.
        /// </summary>
        private void Awake()
        {
            Instance = this;
        }
    }
}
