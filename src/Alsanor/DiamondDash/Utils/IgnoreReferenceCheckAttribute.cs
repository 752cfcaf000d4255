/*
 * A marker attribute with no data, derived from Unity's PropertyAttribute.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Utils
{
	public class IgnoreReferenceCheckAttribute : PropertyAttribute
	{
		public IgnoreReferenceCheckAttribute()
		{
		}
	}
}
