/*
 * Defines a single Update method, the base interface of IConstraint.
 */
namespace Spine;

public interface IUpdatable
{
    void Update();
}
