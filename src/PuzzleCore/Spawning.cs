/*
 * Holds per-field spawning state: an id, a direction, an active flag and a queue of entities
 * waiting to appear. An extension reports whether an entity carries such state.
 */
using System.Collections.Generic;

namespace PuzzleCore {


    public class SpawningComponent {

        public int id;
        public Direction direction;
        public bool spawnOnlyFromQueue;

        public List<Entity> queue = new List<Entity>();

        public bool active = true;
        public bool canSpawn {

            get {
                // A queue-only spawner, such as a portal exit, can spawn only while its queue
                // holds an entity; an inactive spawner never can.
                return active && (!spawnOnlyFromQueue || queue.Count > 0);
            }
        }
    }


    public static class EntitySpawningExtensions {


        public static bool IsSpawning(this Entity e) {

            return e != null && e.spawning != null;
        }
    }

}
