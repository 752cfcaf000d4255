// Stand-in for UnityEngine.TextEditor: holds text; Copy puts the selection on a stand-in clipboard.
namespace UnityEngine
{
	public class TextEditor
	{
		internal static string clipboard = string.Empty;

		private string selection = string.Empty;

		public string text = string.Empty;

		public void SelectAll()
		{
			selection = text;
		}

		public void Copy()
		{
			clipboard = selection;
		}
	}
}
