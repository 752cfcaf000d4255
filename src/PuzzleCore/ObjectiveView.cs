/*
 * Shows one objective's icon and remaining amount. Init must set the objective first. FixedUpdate
 * rewrites the label only when NeededAmountVisual changes and never shows less than zero, so -2
 * displays 0.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PuzzleCore
{
	public class ObjectiveView : View
	{
		public Objective objective;

		public Image image;
		public TextMeshProUGUI amountLabel;
		protected int amount = -1;

		public virtual void Init (Objective objective)
		{
			this.objective = objective;

			transform.localScale = Vector3.one;

			image.sprite = objective.GetSprite(null);
		}

		protected virtual void FixedUpdate ()
		{
			if (objective != null && amount != objective.NeededAmountVisual)
			{
				amount = objective.NeededAmountVisual;
				amountLabel.text = Math.Max(objective.NeededAmountVisual, 0).ToString();
			}
		}
	}
}
