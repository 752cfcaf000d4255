/*
 * Exposes both the SkeletonDataAsset and the Skeleton.
 */
namespace Spine.Unity;

public interface ISkeletonComponent
{
    SkeletonDataAsset SkeletonDataAsset { get; }
    Skeleton Skeleton { get; }
}
