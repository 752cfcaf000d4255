/*
 * Offers a static Migrate entry taking the Version to migrate from; its body performs no work.
 */
using Versioning;

namespace Alsanor.DiamondDash.Migration
{
    internal class UpdateMigration
    {
        public static void Migrate(Version from)
        {
        }
    }
}
