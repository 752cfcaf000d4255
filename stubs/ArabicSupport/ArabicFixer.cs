// Stand-in for the ArabicSupport plug-in (Arabic letter shaping for UI text): returns the text unshaped.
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
