/*
 * Tells whether an event stream is recorded or played back.
 */
namespace PuzzleCore;

public enum EventStreamAction
{
    Record,
    Playback
}
