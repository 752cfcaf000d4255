// Stand-in for the maker's backend-services SDK: a configuration as kept on the device.
namespace Alsanor.Services.ConfigServiceV2
{
	public class PersistedConfigData
	{
		public string json;
		public string hash;
		public string abTests;
	}
}
