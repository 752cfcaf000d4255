/*
 * Gives access to an ISkeletonComponent.
 */
namespace Spine.Unity;

public interface IHasSkeletonComponent
{
    ISkeletonComponent SkeletonComponent { get; }
}
