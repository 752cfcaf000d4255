/*
 * Defines an updatable constraint with an integer Order, extending Spine.IUpdatable.
 */
namespace Spine;

public interface IConstraint : IUpdatable
{
    int Order { get; }
}
