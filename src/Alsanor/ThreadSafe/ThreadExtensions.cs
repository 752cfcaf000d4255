/*
 * Checks whether a thread equals the one stored in Threads.MainThread.
 */
using System.Threading;
using Unity3D;

namespace Alsanor.ThreadSafe
{
    public static class ThreadExtensions
    {
        public static bool IsMainThread(this Thread t)
        {
            return t.Equals(Threads.MainThread);
        }
    }
}
