/*
 * Enumerates the internal kinds of input events, from controller input through touch and mouse
 * events to VR.
 */
namespace PuzzleCore;

internal enum EventType
{
    Controller,
    Acceleration,
    Key,
    AddController,
    TouchBegan,
    TouchMoved,
    TouchEnded,
    TouchCanceled,
    MouseScroll,
    VRController,
    VRCamera
}
