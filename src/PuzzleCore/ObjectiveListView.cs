/*
 * Builds one ObjectiveView per round objective under this object and finds an objective's world
 * position, which gives effects a target to fly to. Init only empties the list, so views from an
 * earlier Init stay in the hierarchy. The prefab's own object is deactivated after the copies are
 * made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	[RegisterAs(typeof(IObjectiveListView))]
	public class ObjectiveListView : View, IObjectiveListView
	{
		[Inject] protected Round round;

		public ObjectiveView objectivePrefab;

		private List<ObjectiveView> objectiveViews = new List<ObjectiveView>();

		public GameObject ObjectivesContainer { get { return this.gameObject; } }

		public virtual void Init()
		{
			objectiveViews.Clear ();

			foreach (Objective objective in round.objectiveProgress) {
				var op = Obj.Create (objectivePrefab, gameObject);
				op.Init (objective);
				objectiveViews.Add(op);
			}
			objectivePrefab.gameObject.SetActive(false);
		}

		/// <summary>
		/// Linear search by reference; returns Vector3.zero when no view shows the objective.
		/// </summary>
		public Vector3 GetPositionOfObjectiveView(Objective objective)
		{
			for (int i = 0; i < objectiveViews.Count; i++)
			{
				if (objectiveViews[i].objective == objective)
				{
					return objectiveViews[i].transform.position;
				}
			}
			return Vector3.zero;
		}
	}
}
