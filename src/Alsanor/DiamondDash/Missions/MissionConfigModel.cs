/*
 * Stores one mission's configured id, difficulty, type, kind, goal count and tutorial flag. All
 * values are set once in the constructor and cannot change afterwards.
 */
namespace Alsanor.DiamondDash.Missions
{
    public class MissionConfigModel
    {
        public MissionConfigModel(string id, MissionDifficulty difficulty, MissionType type, MissionKind kind, int goal,
            bool tutorial)
        {
            Id = id;
            Difficulty = difficulty;
            Type = type;
            Kind = kind;
            Goal = goal;
            Tutorial = tutorial;
        }

        public string Id { get; private set; }
        public MissionType Type { get; private set; }
        public MissionDifficulty Difficulty { get; private set; }
        public MissionKind Kind { get; private set; }
        /// <summary>
        /// The count a mission must reach to complete. Progress tracking clamps counts to this
        /// value.
        /// </summary>
        public int Goal { get; private set; }
        public bool Tutorial { get; private set; }
    }
}
