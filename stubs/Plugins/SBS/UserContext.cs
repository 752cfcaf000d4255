// Stand-in for the maker's backend-services SDK: the signed-in user's ids.
namespace Alsanor.Services.Authentication
{
	public class UserContext
	{
		public string user_id;
		public string device_id;
	}
}
