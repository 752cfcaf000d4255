/*
 * Flags for opening an SQLite connection, combined with bitwise OR.
 */
using System;

namespace Alsanor.Foundation.Sqlite
{
    /// <summary>
    /// Database connection opening flags.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        /// <summary>
        /// ReadOnly, ReadWrite, Create and the mutex and cache flags use the same bit values as
        /// SQLite's open flags.
        /// </summary>
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,

        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,

        /// <summary>
        /// ProtectionCompleteUntilFirstUserAuthentication (0x300000) equals the two members above
        /// ORed together, so testing for it needs an exact compare on these bits.
        /// </summary>
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }
}
