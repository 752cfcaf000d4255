// Stand-in for UnityEngine.Rendering.SortingGroup: holds the sorting order the code sets; nothing is drawn.
namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		public int sortingOrder { get; set; }
	}
}
