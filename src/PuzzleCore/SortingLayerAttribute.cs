/*
 * Declares an empty Unity property attribute that carries no data and serves as a marker.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class SortingLayerAttribute : PropertyAttribute
	{
	}
}
