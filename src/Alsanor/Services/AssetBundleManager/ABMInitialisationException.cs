using System;

namespace Alsanor.Services.AssetBundleManager
{
    /// <summary>
    /// Thrown when the bundle manager cannot be set up (no manifest, no config).
    /// </summary>
    public class ABMInitialisationException : Exception
    {
        public ABMInitialisationException(string message) : base(message)
        {
        }
    }
}
