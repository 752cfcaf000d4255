/*
 * A settable data string tagged with an integer format version.
 */
namespace Alsanor.Services.Core.Data
{
	public interface ISbsData
	{
		string Data { get; set; }
		int FormatVersion { get; set; }
	}
}
