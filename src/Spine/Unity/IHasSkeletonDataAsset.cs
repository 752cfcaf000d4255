/*
 * Gives access to a SkeletonDataAsset.
 */
namespace Spine.Unity;

public interface IHasSkeletonDataAsset
{
    SkeletonDataAsset SkeletonDataAsset { get; }
}
