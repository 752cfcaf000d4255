/*
 * Reports whether an entity is a spawner typed FluidSpawnerReceiver; null entities and entities
 * without spawning data give false.
 */
namespace PuzzleCore
{
    public static class EntityReceivingExtensions
    {
        public static bool IsReceiving(this Entity e)
        {
            return e != null && e.spawning != null && e.type == "FluidSpawnerReceiver";
        }
    }
}
