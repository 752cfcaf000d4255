/*
 * Defines the backend contract: Initialize, coroutine-style Request calls that return IEnumerator,
 * optionally with a TimeoutBehaviourType, plus device and user id getters.
 */
using System.Collections;

namespace Alsanor.DiamondDash.Backend;

public interface IBackend
{
    void Initialize();
    IEnumerator Request(BackendCall backendCall);
    IEnumerator Request(BackendCall backendCall, TimeoutBehaviourType timeoutBehaviour);
    string GetDeviceId();
    string GetUserId();
    void PrintQueueForDebug();
}
