/*
 * Stores named entries: loading, saving from a string with a format version or from SbsRichData,
 * deleting, and an existence check.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
	public interface ISbsStorage
	{
		SbsRichData Load(string name);
		void Save(string name, string contents, int format_version);
		void Save(string name, SbsRichData data);
		void Delete(string name);
		bool Exists(string name);
	}
}
