/*
 * Lists the controller inputs a binding can name; None is 0, followed by sticks, pads, action
 * buttons, triggers, bumpers, Start and Back.
 */
namespace PuzzleCore;

public enum Control
{
    None,
    LeftStick,
    RightStick,
    DPad,
    DigitalLeftStickOrDPad,
    AnalogLeftStickOrDPad,
    Action1,
    Action2,
    Action3,
    Action4,
    LeftTrigger,
    RightTrigger,
    LeftBumper,
    RightBumper,
    Start,
    Back
}
