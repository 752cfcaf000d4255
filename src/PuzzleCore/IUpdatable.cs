/*
 * Defines a single parameterless Update method, separate from Spine.IUpdatable.
 */
namespace PuzzleCore;

public interface IUpdatable
{
    void Update();
}
