/*
 * Reads the local clock under a lock and derives from it the UTC time and the whole seconds
 * elapsed since 1970.
 */
using System;

namespace Alsanor.ThreadSafe
{
    public static class Time
    {
        private static readonly DateTime JANUARY_FIRST_1970 = new DateTime(1970, 1, 1);
        private static readonly object Lock = new object();

        public static DateTime Now()
        {
            DateTime now;

            lock (Lock)
            {
                now = DateTime.Now;
            }

            return now;
        }

        public static DateTime UtcNow()
        {
            return Now().ToUniversalTime();
        }

        public static int EpochTime()
        {
            return (int) UtcNow().Subtract(JANUARY_FIRST_1970).TotalSeconds;
        }

        public static int EpochTime(DateTime time)
        {
            // Subtract ignores DateTime.Kind, so the argument should be UTC; a local time comes
            // out shifted by its UTC offset.
            return (int) (time.Subtract(JANUARY_FIRST_1970)).TotalSeconds;
        }
    }
}
