/*
 * Defines the contract for objects that can describe a call as a string.
 */
namespace Alsanor.Coroutines;

public interface CallInfoProvider
{
    string GetCallInfo();
}
