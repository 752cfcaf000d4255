/*
 * Pairs a connectivity flag with the UTC time it was recorded, set together through the
 * constructor or as separate public fields.
 */
using System;

namespace Alsanor.ThreadSafe
{
    public struct ConnectivityInfo
    {
        public DateTime CreationUtcDateTime;
        public bool HasConnectivity;

        public ConnectivityInfo(bool HasConnectivity, DateTime CreationUtcDateTime)
        {
            this.HasConnectivity = HasConnectivity;
            this.CreationUtcDateTime = CreationUtcDateTime;
        }
    }
}
