// Stand-in for the ArabicSupport plug-in's ArabicFixer: returns the text as given, without reshaping its letters.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel)
		{
			return str;
		}
	}
}
