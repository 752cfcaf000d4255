/*
 * Each frame sets the sorting order to its starting value plus the reference's truncated local x
 * minus its y, so lower and further-right cells draw on top; for example, start 10 at (3, 2) gives
 * 11.
 */
using UnityEngine;

namespace PuzzleCore
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class GridBasedSortingOrder : MonoBehaviour
	{
		[SerializeField] private Transform referenceTransform;
		SpriteRenderer spriteRenderer;
		int sortingOrderAtStart;

		void Awake()
		{
			spriteRenderer = GetComponentInChildren<SpriteRenderer>();
			sortingOrderAtStart = spriteRenderer.sortingOrder;
		}

		void Update()
		{
			Vector3 pos = referenceTransform.localPosition;
			spriteRenderer.sortingOrder = sortingOrderAtStart + (int) (-1f * pos.y) + (int) pos.x;
		}
	}
}
