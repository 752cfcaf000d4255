/*
 * Defines a serializable editor config with a base shooter HitpointsView, one HitpointsView for
 * each of left, up, right and down, and a SpriteView target.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
	[Serializable]
	public struct ShooterEditorViewConfig
	{
		public HitpointsView shooterHitpointsView;
		public HitpointsView shooterLeftHitpointsView;
		public HitpointsView shooterUpHitpointsView;
		public HitpointsView shooterRightHitpointsView;
		public HitpointsView shooterDownHitpointsView;
		public SpriteView shooterTarget;
	}
}
