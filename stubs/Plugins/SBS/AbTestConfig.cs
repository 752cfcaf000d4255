// Stand-in for the maker's backend-services SDK: one A/B test and the group the user is in.
namespace Alsanor.Services.ConfigServiceV2
{
	public class AbTestConfig
	{
		public string name;
		public string group;
	}
}
