using Newtonsoft.Json.Converters;

namespace Alsanor.DiamondDash.Utils
{
	/// <summary>
	/// An enum converter for serializing to and from string. Uses the EnumMember attribute value, if there
	/// is one, as a substitute for the Name string.
	/// </summary>
	public class JsonEnumStringConverter : StringEnumConverter
	{
		public JsonEnumStringConverter() : base()
		{

		}
	}
}
