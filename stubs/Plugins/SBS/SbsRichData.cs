// Stand-in for the maker's backend-services SDK storage: a stored string with its format version.
namespace Alsanor.Services.Core.Data
{
	public class SbsRichData : ISbsData
	{
		public string Data { get; set; }
		public int FormatVersion { get; set; }
	}
}
