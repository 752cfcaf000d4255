// Stand-in for the maker's tracking library (Alsanor.Tracking.Parameters): the environment the calls are tagged with.
namespace Alsanor.Tracking.Parameters
{
	public enum Environment
	{
		CI,
		Staging,
		Release
	}
}
