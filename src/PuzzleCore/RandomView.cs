/*
 * On Start, sets the sibling SpriteRenderer to a Random() pick from the serialized list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	public class RandomView : MonoBehaviour
	{
		public List<Sprite> sprites;

		void Start()
		{
			GetComponent<SpriteRenderer>().sprite = sprites.Random ();
		}
	}
}
