/*
 * Debug logging whose calls, including the evaluation of their arguments, are removed unless
 * ASSETBUNDES_TRACE is defined where they are called.
 */
using System.Diagnostics;
using Alsanor.Utils;

namespace Alsanor.Services.AssetBundleManager.Internal
{
    public static class Tracer
    {
        [Conditional("ASSETBUNDES_TRACE")]
        public static void Trace(string message, params object[] objects)
        {
            Log.DebugFormatted(message, objects);
        }
    }
}
