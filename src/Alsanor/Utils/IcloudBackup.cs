/*
 * Exclude takes a full path and does nothing with it.
 */
namespace Alsanor.Utils
{
    public static class IcloudBackup
    {
        public static void Exclude(string fullPath)
        {
        }
    }
}
