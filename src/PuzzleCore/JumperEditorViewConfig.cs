/*
 * Defines a serializable editor config that pairs a jumper HitpointsView with a target Sprite.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
	[Serializable]
	public struct JumperEditorViewConfig
	{
		public HitpointsView jumperView;
		public Sprite targetSprite;
	}
}
