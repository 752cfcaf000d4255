/*
 * HTTP verbs for requests; GET is 0 and the default.
 */
namespace Alsanor.Services.Core.Network
{
	public enum HttpMethod
	{
		GET,
		POST,
		PUT,
		HEAD,
		DELETE
	}
}
