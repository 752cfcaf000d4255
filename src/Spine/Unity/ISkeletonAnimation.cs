/*
 * Exposes a Skeleton plus three bone update events: local, world and complete.
 */
namespace Spine.Unity;

public interface ISkeletonAnimation
{
    Skeleton Skeleton { get; }
    event UpdateBonesDelegate UpdateLocal;
    event UpdateBonesDelegate UpdateWorld;
    event UpdateBonesDelegate UpdateComplete;
}
