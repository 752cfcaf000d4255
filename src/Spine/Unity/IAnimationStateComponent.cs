/*
 * Defines a component that exposes a Spine AnimationState.
 */
namespace Spine.Unity;

public interface IAnimationStateComponent
{
    AnimationState AnimationState { get; }
}
