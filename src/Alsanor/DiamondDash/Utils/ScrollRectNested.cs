using UnityEngine.UI;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// A scroll view inside another: its owner sets the outer scroll view, which takes the drags
	/// that this one does not scroll.
	/// </summary>
	public class ScrollRectNested : ScrollRect
	{
		public ScrollRect _parentScrollRect;
	}
}
