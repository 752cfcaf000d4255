// Stand-in for the Spine runtime types that src/Spine's interfaces name (Skeleton, AnimationState, AtlasPage; Spine.Unity SkeletonDataAsset, SkeletonRenderer, MeshGenerator): empty, as nothing in the game calls them.
using UnityEngine;

namespace Spine
{
	public class Skeleton { }

	public class AnimationState { }

	public class AtlasPage { }
}

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject { }

	public class SkeletonRenderer : MonoBehaviour { }

	public class MeshGenerator { }
}
