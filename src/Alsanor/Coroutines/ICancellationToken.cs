/*
 * Exposes one read-only flag that reports whether an operation has been canceled.
 */
namespace Alsanor.Coroutines;

public interface ICancellationToken
{
    bool IsCanceled { get; }
}
