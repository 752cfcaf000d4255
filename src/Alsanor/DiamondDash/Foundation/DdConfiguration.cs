using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Foundation
{
    /// <summary>
    /// Configuration class for static constants.
    /// </summary>
    public static class DdConfiguration
    {
        /// <summary>
        /// Const members are copied into calling code at compile time, so a changed value takes
        /// effect only where callers are rebuilt; static readonly members are read at run time.
        /// </summary>
        public static class Menu
        {
            public const float ScreenFadeDuration = 0.25f;
            public const float ResourceAmountChangeAnimationDuration = 1.0f;
            public const float ExperiencePercentageChangeAnimationDuration = 1.5f;

            /// <summary>
            /// A negative value turns the opposite way to a positive one;
            /// DiscountBadgeRotationSpeed holds the same -15 as a separate constant.
            /// </summary>
            public const float GodraysRotationSpeed = -15f;

            public static class Colors
            {
                /// <summary>
                /// The three-argument constructor leaves alpha at 1.
                /// </summary>
                public static readonly Color Deactivated = new Color(0.7f, 0.7f, 0.7f);
                /// <summary>
                /// Channels are written from 0 to 255 and divided by 255 into Unity's 0 to 1 range,
                /// e.g. 235 / 255 ≈ 0.92; alpha 255 becomes 1.
                /// </summary>
                public static readonly Color BackgroundCellEven = new Color(235f, 168f, 125f, 255f) / 255;
                public static readonly Color BackgroundCellOdd = new Color(246f, 207f, 181f, 255f) / 255;
                public static readonly Color BackgroundCellHighlight = new Color(234f, 132f, 65f, 255f) / 255;
            }

            public static class Animations
            {
                public const int MaxFlyAnimationLoops = 12; //12 is enough, without it, it is to slow down
                public const float PunchScale = 1.05f;
                public const float PunchDuration = 0.2f;
            }

            public static class BoostSelection
            {
                public const int ConsumptionStepGold = 1;
                public const int ConsumptionStepCoins = 100;
                public const float ConsumptionSpawnSpeed = 0.1f;
                public const float ConsumptionAnimDuration = 0.6f;
            }

            public static class ForceUpdate
            {
                public const string AppStoreLink = "market://details?id=com.example.diamonddash";
            }

            public static class MultiFriendSelector
            {
                public const int MaxFriendCount = 50;
            }

            public static class Popups
            {
                /// <summary>
                /// This is for making sure that the player is not flooded by popoups. If a popup has another popup behind it, the scream cannot be disabled.
                /// Use the Menu->Debug->Count Popups to see how many popups are active.
                /// </summary>
                public const int MaxNumberPopupsPerDisplay = 3;
            }

            public static class ScoreResult
            {
                public const int ConsumptionStepXp = 10;
                public const int ConsumptionStepCoins = 5;
                public const float RewardAnimDuration = 0.5f;
                public const float ScoreAnimDuration = 2.0f;
            }

            public static class Shop
            {
                public const int LifePurchaseGoldCost = 3;
                public const int LifePurchaseAmount = 5;
                public const int SecondsUntilNewLifeBase = 480;
                public const int SecondsUntilNewLifeMargin = 3;
                /// <summary>
                /// 480 + 3 = 483 seconds; change the base or the margin, not this sum.
                /// </summary>
                public const int SecondsUntilNewLifeTotal = SecondsUntilNewLifeBase + SecondsUntilNewLifeMargin;
                public const int MaxLivesForRegeneration = 5;
            }

            public static class SpinningWheel
            {
                /// <summary>
                /// The replacement text is not built from the number; keep "99+" in step when
                /// changing 99.
                /// </summary>
                public const int MaxNumberNotification = 99;
                public const string MaxNumberNotificationReplacementString = "99+";

                public const int JackpotSpinsCount = 5;
                public const int MaxAdsPerDay = 8;
                /// <summary>
                /// 600 seconds is 10 minutes.
                /// </summary>
                public const int FreeSpinSeconds = 600;

                public const int WoodWheelSpinGoldCost = 2;
                public const int DiamondWheelSpinGoldCost = 5;
                public const int WatchVideoBlockNextSpinDurationInSeconds = 600;

                /// <summary>
                /// 23 * 60 * 60 = 82800 seconds, which is 23 hours rather than a full day.
                /// </summary>
                public const int FreeSpinResetDurationInSeconds = 23 * 60 * 60;

                public const float MinRadialVelocity = 60.0f;
                public const int SlicesCount = 10;
                /// <summary>
                /// 360 / 10 = 36 degrees per slice; the half slice is 18.
                /// </summary>
                public const float SliceRadialSize = 360.0f / SlicesCount;
                public const float HalfSliceRadialSize = SliceRadialSize / 2;
                public const float EaseOutTime = 7f;
                public const int EaseOutRounds = 4;
                /// <summary>
                /// 10 slices * 4 rounds * 36 = 1440 degrees, four whole turns. The int cast
                /// truncates, so a slice count that does not divide 360 falls short: 7 slices give
                /// 51, and 7 * 4 * 51 = 1428.
                /// </summary>
                public const int EaseOutRadialDistance = SlicesCount * EaseOutRounds * (int) SliceRadialSize;

                public const float SnapperMaxTilt = 31f;
                public const float SnapperLength = 12f;
                public const float SnapperThickness = 4f;
                public const float EndPositionRangeMin = -9f;
                public const float EndPositionRangeMax = 24f;
                public const float SnapperForceStrength = 6.0f;

                public const float RadialVelocityDeceleration = 1.15f;
            }

            public static class Tournaments
            {
                public const float AutoscrollDelay = 0.5f;
                public const float AutoscrollDuration = 0.75f;

                public const int SpecialCellInterval = 3;

                /// <summary>
                /// Time to burst between the G, W and D variant.
                /// </summary>
                public const float TournamentSwitchFadeDuration = 0.2f;

                /// <summary>
                /// Seconds before the end of the day a notification which demands to play the EoT ends should be send.
                /// 18000 = 5h.
                /// </summary>
                public const int SecondsBeforeEoTLocalNotification = 18000;

                public static class Global
                {
                    /// <summary>
                    /// This and the other PlayerPrefs keys in this class name data already stored
                    /// on devices; renaming one leaves the old data unread.
                    /// </summary>
                    public const string CachedModelPlayerPrefs = "GlobalTournamentCachedModel";

                    /// <summary>Animation time when the maximum of an event is exceeded</summary>
                    public const float AvatarSwapAnimationDuration = 0.25f;
                }

                public static class TeamBattle
                {
                    /// <summary>
                    /// Stored key; renaming it leaves the cached team battle data unread.
                    /// </summary>
                    public const string CachedDataPlayerPrefs = "TeamBattleCachedData";

                    /// <summary>Leading text enlargment</summary>
                    public const float LeadingTextScale = 1.2f;

                    /// <summary>Leading text animation ratio from scaling down to appearing again</summary>
                    public const float LeadingTextScaleDuration = 0.5f;

                    /// <summary>When the charm Xp bar fill percentage changes</summary>
                    public const float CharmProgressAnimationDuration = 3.0f;

                    /// <summary>If the player manages to raise his charm level, this screen appears for the specified time in seconds. After that it disappears and the table is shown</summary>
                    public const float CharmUpgradeScreenDuration = 5.5f;

                    /// <summary>Charm level text enlargement when value changes</summary>
                    public const float CharmLevelTextScale = 1.2f;

                    /// <summary>Ratio between scaling up and down for the charm level text</summary>
                    public const float CharmLevelTextScaleDuration = 0.1f;

                    /// <summary>Score bonus text enlargement when value changes</summary>
                    public const float ScoreBonusTextScale = 1.3f;

                    /// <summary>Multiple upgrades make the text scale multiple times. This is delay before the value scales the next time.</summary>
                    public const float ScoreBonusTextScaleDelay = 0.1f;

                    /// <summary>Ratio between scaling up and down for the weekly scorebonus</summary>
                    public const float ScoreBonusTextScaleDuration = 0.2f;
                }

                public static class Weekly
                {
                    /// <summary>
                    /// Stored key; renaming it leaves the cached weekly model unread.
                    /// </summary>
                    public const string CachedModelPlayerPrefs = "WeeklyCachedModel";

                    /// <summary>
                    /// How long the time left invitation and animation stays until it begins to fade away.
                    /// </summary>
                    public const float SendLifeTimeLeftUIDurationTime = 4.0f;
                }
            }
        }

        /// <summary>
        /// Configuration class for static constants of the promotion system.
        /// </summary>
        public static class Promotions
        {
            /// <summary>
            /// Stored keys; a rename leaves the saved promotion data unread.
            /// </summary>
            public const string ModelPlayerPrefsKey = "Promotion";
            public const string CachedActivePromotionPlayerPrefsKey = "activePromo";
            public const string FirstPackagePromotionIdentifier = "first";

            public const float DiscountBadgeRotationSpeed = -15f;

            /// <summary>
            /// Localization which is used when a field for the local is empty. Is also used when the promotion key is the local one.
            /// </summary>
            public const string DefaultTextKeyLanguage = "en";

            public const string ImageCachePrefix = "promo";
            public const string PandaImageKey = "panda";
            public const string ScreenImageKey = "screen";
            public const string ButtonImageKey = "button";

            public const string TitleTextKey = "title";
            public const string TeaserTextKey = "teaser";
            public const string HeadlineTextKey = "headline";

            /// <summary>
            /// Time when the timer gets shown, when the JSON contains a 23:59:59 as end time of the promotion
            /// </summary>
            public static readonly System.TimeSpan ShouldShowTimerForCellTime = new System.TimeSpan(23, 59, 59);
        }

        public static class InGame
        {
            public const int DefaultGameDuration = 60;
            public const float GoldDiamondFlyingGoldbarDuration = 0.5f;

            
            public const float MagicFireDiamondStepDuration = 0.05f;

            public const int PlasmaBallImpactRadius = 2;

            public const int SuperNovaBlackHoleScoreBonus = 15000;
            public const float TimeBoostBonus = 2.0f;
            public const float SuperCubeBoostTimeBonus = 0.5f;

            public static class MagicFireConfigs
            {
                
                public const int ClicksToReachFireMode = 10;

                public const int MaxWrongClicksAllowed = 2;
                public const int MaxWrongClicksDuringFireModeAllowed = 2;
                public const float WrongClicksTimeBetween = 1.0f;
                public const float MaxFireDuration= 10.0f;
                public const float BorderShakeDuration = 0.5f;
                public const int MaxFiremodeLevels = 4;

                
                /// <summary>
                /// One entry per fire-mode level, so each of these arrays must keep
                /// MaxFiremodeLevels (4) entries; a level index of 4 or more is out of range. The
                /// arrays are readonly references, but their elements can still be overwritten at
                /// run time.
                /// </summary>
                public static readonly float[] ClickIntervalsByLevel = {1.3f, 1.1f, 1f, 0.8f};
                public static readonly float[] FireClickIntervalsByLevel = {1.5f, 1.3f, 1.3f, 1.3f};

                public static readonly float[] MinDurationsByLevel = {5.0f, 3.0f, 3.0f, 3.0f };

                /// <summary>
                /// Only these three boost types have an entry; reading any other type with the
                /// indexer throws KeyNotFoundException.
                /// </summary>
                public static readonly Dictionary<BoostType.BaseType, float> BoostHelpTime =
                    new Dictionary<BoostType.BaseType, float>
                    {
                        {BoostType.BaseType.MysticBomb, 1.5f},
                        {BoostType.BaseType.ColorSplash, 4.0f},
                        {BoostType.BaseType.BlackHole, 3.0f}
                    };
            }

            public static class LuckyBoost
            {
                public const int MaxRounds = 2;
                public const float FrameIntroDuration = 4.0f;
                public const float FrameFocusDuration = 0.8f;
                public const float FrameStayOnGemDuration = 0.8f;
                public const int MaxSpawnTime = 50;
                public const int MinSpawnTime = 8;
                public const float TwoLuckyBoostProbability = 0.3f;
                /// <summary>
                /// Public and not readonly: any code can replace the list or change its seven
                /// entries at run time, and every reader sees the change.
                /// </summary>
                public static List<float> ProbabilitySequence = new List<float> {0.05f, 0.1f, 0.15f, 0.3f, 0.5f, 0.5f, 1.0f};
                public const float BorderShakeDuration = 0.4f;
            }

            public const float BlackholeAnimationDuration = 0.4f;
            public const int DefaultScoreSteppingIngame = 10;
        }

        public static class Events
        {
            /// <summary>
            /// Stored key; renaming it leaves the saved events model unread.
            /// </summary>
            public const string ModelPlayerPrefsKey = "Events";

        }

        public static class Inbox
        {
            /// <summary>
            /// Same pairing as the wheel counter: the "99+" text is separate from the number and
            /// must be changed with it.
            /// </summary>
            public const int MaxNumberInboxNotification = 99;
            public const string MaxNumberInboxNotificationReplacementString = "99+";

            /// <summary>
            /// Time between two inbox model update calls in secnds.
            /// Usefull when to game stays in background and missions change.
            /// </summary>
            public const float InboxRefreshTimeInSeconds = 60.0f;
        }

        public static class MainPlayerConsts
        {
            public const int LivesInitialAmount = 5;

            /// <summary>
            /// Date of the first launch
            /// </summary>
            public const string InstallDatePrefsKey = "FirstLaunchDateTime";
            /// <summary>
            /// Default string/dictionary entr for unknown version informations
            /// </summary>
            public const string UnknownVersionInfoString = "?";
            /// <summary>
            /// Last stored launch version string
            /// </summary>
            public const string LastVersionStringPrefsKey = "LastVersionString";
            
            /// <summary>
            /// Identifier for the MainPlayerData when storing it in the FileSystem.
            /// </summary>
            public const string PersistentModelKey = "MainPlayerData";

            /// <summary>
            /// Seconds it would wait between SaveEvent and an actual save in the file system. 
            /// This way all changes that will occur in the next seconds will be saved with the same save process.
            /// </summary>
            public const float SaveDelay = 2.0f;
            
            public const int MaxLevel = 9999;
        }

        public static class Missions
        {
            /// <summary>
            /// To store PlayerPrefs
            /// </summary>
            public const string ModelPlayerPrefsKey = "Missions";

            /// <summary>
            /// The time the slider takes to fill up 0/5 to 5/5 steps.
            /// </summary>
            public const float ProgressSliderAnimationDuration = 3.0f;

            /// <summary>
            /// From old value to new value.
            /// </summary>
            public const float MissionCountAnimationDuration = 1.0f;

            /// <summary>
            /// Default rule is that every 5th mission is an uber mission.
            /// So this values is the maximum value of <see cref="Mission.Order"/> % MissionsProgressMaxPoints.
            /// </summary>
            public const int MissionsProgressMaxPoints = 5;
        }

        public static class Offers
        {
            /// <summary>
            /// Identifies the save location for the model in PlayerPrefs.
            /// </summary>
            public const string ModelPlayerPrefsKey = "Offer";

            /// <summary>
            /// The player needs to be at this level to view inivted special offers
            /// </summary>
            public const int MinLevelRequirement = 9;
        }

        public static class Services
        {

            public static class Adjust
            {
                public const string AppToken = "YOUR_ADJUST_APP_TOKEN";
                public const string FacebookLogin = "YOUR_ADJUST_FACEBOOK_LOGIN_TOKEN";
                public const string Purchase = "YOUR_ADJUST_PURCHASE_TOKEN";

                /// <summary>
                /// For reaching this token it is necessary to reach this level
                /// </summary>
                public const string FunnelCompleted = "YOUR_ADJUST_FUNNEL_COMPLETED_TOKEN";
                public const int FunnelCompletedLevel = 5;
            }

            public static class Backend
            {
                /// <summary>
                /// These three addresses are private; only Url and ApplePaymentUrl are visible
                /// outside.
                /// </summary>
                private const string ProductionUrl = "https://ddr.backend.example";
                private const string DeveloperUrl = "http://dd-dev-backend.example";
                private const string StagingUrl = "http://dd-staging.example";
                
                /// <summary>
                /// Fixed to the production address at compile time; SbsEnvironment.Env does not
                /// change it.
                /// </summary>
                public const string Url = ProductionUrl;
                public const string ApplePaymentUrl = "http://ddm-payment.example";
                public const float RetryTime = 5.0f;
                public const int Timeout = 3;

                public const string BasicApiVersion = "2.2";
                public const string AndroidPaymentApiVersion = "3.0";

                public const bool LogCalls = false;
            }

            public static class Facebook
            {
                //Turned off that the Ng.Connect.SDk will perform a login on its own.
                //The question is will we get some problems later on?
                //Example: A Facebook service will call FB.API but the service initialisation depends
                //on the login Process. If the Login does not process yet? Should we 
                //wait for LoginCompleted-Event before calling FB some methods ?
                //No problemens found yet and one game boot one login process
                //avoiding multiple login processes
                
                //IMPORTANT BUT NO NEED ON ANDROID
                //IsLoginPerformed() MUST RETURN TRUE FOR AUTOMATIC LOGIN TO WORK!
                //PLEASE CHECK THIS FLAG BEFORE CHANGINGG THIS VALUE!
                public const bool AutoLogin = false;

                /// <summary>
                /// Stored keys; renaming either leaves the cached user data unread.
                /// </summary>
                public const string CachedDataPlayerPrefsKey = "LastFacebookUserId";
                public const string CachedFacebookUserPlayerPrefKey = "CachedFacebookUser";

                ///DDProduction
                public const string AppId = "YOUR_FACEBOOK_APP_ID";
                
                ///Facebook Style API Version
                public const string ApiVersion = "v2.9";
            }

            /// <summary>
            /// Free Granting
            /// </summary>
            public static class FreeGranting
            {
                /// <summary>
                /// Amount of "all" boosts which gets granted
                /// </summary>
                public const int GrantedBoostsOnLvlUpCount = 3;

                /// <summary>
                /// Time the double xp remains active in minutes
                /// </summary>
                public const int DoubleXpAdTimeInMinutes = 120;
            }

            public static class GameSyncTracker
            {
                /// <summary>
                /// This is only used by the first release of the game.
                /// When installing the game there should only be one session.
                /// </summary>
                public const uint GameSessionStartIndex = 1;

                /// <summary>
                /// 15.0 * 60 = 900 seconds, held as a double.
                /// </summary>
                public const double AllowedSessionUpdateTimeInSeconds = 15.0 * 60; //15 mins
            }

            public static class GooglePlayGames
            {
                //No production value. Alsanor key available.
                public const bool EnableDebug = false;
            }

            public static class Helpshift
            {
                public const string HelpshiftSupportUrl = "http://support.example/categories/20049026-Diamond-Dash";
                public const string WheelPriceFaq = "2467";
            }

            public static class IAP
            {
                //Production value. Live Secret. This is what I get from Google when register a new developer
                public const string GoogleApiKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
                public const string ProductsResourcePath = "Settings/purchasableProducts_android";
            }

            public static class ImageCache
            {
                public const string FacebookAvatarPrefix = "fb_";
            }

            public static class Interstitials
            {
                public const bool Enabled = true;
            }

            /// <summary>
            /// Remote logging to elasticsearch.
            /// </summary>
            public static class Logger
            {
                public static class Categories
                {
                    public const string Facebook = "Facebook";
                }

                /// <summary>
                /// 2 Next lines cannot be used. Each unity message gets a myriad of logs sent to es. Can lead to ~50MB/15 minutes and not every unity message is tagged correctly.
                /// For debugging logs this can be turned on.
                /// If one is interested in extending for example logcat, AbstractLogger could be used to log a new tag or message to elastisearch.
                /// </summary>
                public const bool LogUnityMessages = false;

                public const string RemoteUrl = "http://logging.example:9200";
            }

            public static class VideoAdsService
            {
                // These somehow need to be separated
                public static class MoPub
                {
                    //Dev values to get test ads working
                    public const string PhoneAdUnitId = "YOUR_MOPUB_PHONE_AD_UNIT_ID";
                    public const string TabletAdUnitId = "YOUR_MOPUB_TABLET_AD_UNIT_ID";
                }

                public static class Fyber
                {
                    public const float InitialisationDelay = 10f;

                    public const string AppId = "YOUR_FYBER_APP_ID";
                    public const string SecurityToken = "YOUR_FYBER_SECURITY_TOKEN";

                    public const int ExeptionAmountFlush = 5;
                }

                public const bool Enabled = true;
                public const bool AutoRequestAdOnInit = true;
                public const int CoinsRewardQuantity = 100;
                /// <summary>
                /// Stored key; renaming it leaves the daily limits already saved unread.
                /// </summary>
                public const string CachedDailyLimitsPlayerPrefs = "DailyLimitsCachedModelV2";

            }
        }

    }
}
