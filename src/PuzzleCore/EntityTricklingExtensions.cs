/*
 * Null-safe blocking check for fields: a null field counts as not blocking.
 */
namespace PuzzleCore {
    public static class EntityTricklingExtensions {
        public static bool IsBlocking (this Entity field)
        {
            return field != null && field.blocking;
        }
    }
}
