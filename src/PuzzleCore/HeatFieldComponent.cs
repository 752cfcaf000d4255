/*
 * Holds heat field state: the triggering Entity, a heated-up flag and a reset-after-cooked flag.
 */
namespace PuzzleCore;

public struct HeatFieldComponent
{
    public Entity triggeredHeat;
    public bool heatedUp;
    public bool resetFieldAfterCooked;
}
