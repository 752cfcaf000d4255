/*
 * Lists the options passed to IBackend.Request for how a timed-out call is treated.
 */
namespace Alsanor.DiamondDash.Backend;

public enum TimeoutBehaviourType
{
    Wait,
    DiscardFromQueue,
    KeepInQueue
}
