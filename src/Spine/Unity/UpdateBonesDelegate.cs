/*
 * Defines the delegate type of ISkeletonAnimation's bone update events; it is passed the animated
 * component.
 */
namespace Spine.Unity;

public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
