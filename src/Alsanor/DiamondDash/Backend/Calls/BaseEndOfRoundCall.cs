/*
 * Base class for end-of-round reports. The constructor copies the round's results from an
 * IngameStatisticsModel into the JSON fields, and each subclass decides how to parse the reply
 * into its own response type. The statistics model is also kept, so that Merge can add the coins
 * earned in the round to the shared MergeCall delta when calls are combined.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.Backend.Calls
{
    public abstract class BaseEndOfRoundCall<TEndOfRoundResponse> : BackendCall
    {
        [JsonProperty("xp")]
        private long _xp;

        [JsonProperty("level")]
        private int _level;

        [JsonProperty("score")]
        private int _score;

        [JsonProperty("gems_removed")]
        private int _gemsRemoved;

        [JsonProperty("average_score")]
        private int _averageScore;

        /// <summary>
        /// The five boost flags only say whether a boost was used at all; plasma bursts and
        /// fireballs further down are sent as counts.
        /// </summary>
        [JsonProperty("bomb_boost_used")]
        private bool _bombBoostUsed;

        [JsonProperty("time_boost_used")]
        private bool _timeBoostUsed;

        [JsonProperty("color_boost_used")]
        private bool _colorBoostUsed;

        [JsonProperty("black_holes_used")]
        private bool _blackHolesUsed;

        [JsonProperty("super_cubes_used")]
        private bool _superCubesUsed;

        [JsonProperty("plasma_bursts_used")]
        private int _plasmaBurstsUsed;

        [JsonProperty("fireballs_used")]
        private int _fireballsUsed;

        /// <summary>
        /// Held for Merge, which reads ObtainedCoins from it. The parameterless constructor leaves
        /// it unset.
        /// </summary>
        protected IngameStatisticsModel StatisticsModel;

        #region ParseResponse

        public abstract TEndOfRoundResponse ParseResponse();

        #endregion

        [JsonConstructor]
        protected BaseEndOfRoundCall()
        {
        }

        protected BaseEndOfRoundCall(IngameStatisticsModel statisticsModel, int level, int averageScore)
        {
            StatisticsModel = statisticsModel;
            _xp = statisticsModel.TotalExperience;
            _level = level;
            _score = statisticsModel.ScoreWithLevelBonus;
            _gemsRemoved = statisticsModel.TotalGemsRemoved;
            _averageScore = averageScore;
            // Dissolve counts become flags: 3 bombs dissolved gives true and 0 gives false. The
            // two counts at the end are copied unchanged.
            _bombBoostUsed = statisticsModel.BombsDissolved > 0;
            _timeBoostUsed = statisticsModel.TimeDissolved > 0;
            _colorBoostUsed = statisticsModel.ColorsDissolved > 0;
            _blackHolesUsed = statisticsModel.BlackHolesDissolved > 0;
            _superCubesUsed = statisticsModel.SuperCubesDissolved > 0;
            _plasmaBurstsUsed = statisticsModel.PlasmaDiamondsDissolved;
            _fireballsUsed = statisticsModel.MagicDiamondsDissolved;
        }

        public override bool Mergable
        {
            get { return true; }
        }

        public override void Merge(MergeCall mergeCall)
        {
            mergeCall.CoinsDelta += StatisticsModel.ObtainedCoins;
        }

        class MergeData
        {
        }
    }
}
