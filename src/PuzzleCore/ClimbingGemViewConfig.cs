/*
 * Defines a serializable view config that pairs a SpriteView with a spawner EntityView prefab.
 */
using System;
using UnityEngine;


namespace PuzzleCore
{
	[Serializable]
	public struct ClimbingGemViewConfig
	{
		public SpriteView spriteView;
		public EntityView spawnerPrefab;
	}
}
