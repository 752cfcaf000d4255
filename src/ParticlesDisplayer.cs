/*
 * Moves a UI image's RectTransform back to its anchor or to a given world position.
 */
using UnityEngine;

public class ParticlesDisplayer : MonoBehaviour
{
	public RectTransform imageTransform;

	public void ResetPosition()
	{
		imageTransform.anchoredPosition = Vector2.zero;
	}

	public void MoveToPosition(Vector3 pos)
	{
		imageTransform.position = pos;
	}
}
