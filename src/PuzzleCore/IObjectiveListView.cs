/*
 * Defines an objective list view that returns a Vector3 position for an objective's view and
 * exposes its container GameObject.
 */
using UnityEngine;


namespace PuzzleCore
{
	public interface IObjectiveListView
	{
		void Init();

		Vector3 GetPositionOfObjectiveView(Objective objective);

		GameObject ObjectivesContainer { get; }
	}
}
