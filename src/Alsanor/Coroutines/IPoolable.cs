/*
 * Defines the contract for objects that take a single parameterless Release call.
 */
namespace Alsanor.Coroutines;

public interface IPoolable
{
    void Release();
}
