using UnityEngine.UI;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// A scroll rect inside another: the screens hand it the scroll rect it sits in.
	/// </summary>
	public class ScrollRectNested : ScrollRect
	{
		public ScrollRect _parentScrollRect;
	}
}
